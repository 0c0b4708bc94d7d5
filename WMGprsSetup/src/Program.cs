using System;
using System.ComponentModel;
using System.Configuration;
using System.Reflection;
using WMGprsSetup.Properties;

namespace WMGprsSetup
{
    /// <summary>
    /// With no arguments, prints each user setting as Name=Value. Each argument Name=Value sets
    /// that setting, and all are saved together; an unknown name or a value that does not convert
    /// saves nothing and exits with 1.
    /// </summary>
    internal static class Program
    {
        private const BindingFlags SettingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        internal static int Main(string[] args)
        {
            Settings settings = Settings.Default;
            bool failed = false;

            foreach (string arg in args)
            {
                string[] pair = arg.Split(new char[] { '=' }, 2);
                PropertyInfo property = typeof(Settings).GetProperty(pair[0], SettingFlags);
                if (property == null || pair.Length < 2)
                {
                    Console.Error.WriteLine("{0}: no such setting, give Name=Value", pair[0]);
                    failed = true;
                    continue;
                }
                try
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                    property.SetValue(settings, converter.ConvertFromInvariantString(pair[1]), null);
                }
                catch (Exception)
                {
                    Console.Error.WriteLine("{0}: '{1}' is not a valid {2}", pair[0], pair[1], property.PropertyType.Name);
                    failed = true;
                }
            }

            if (failed)
            {
                return 1;
            }
            foreach (PropertyInfo property in typeof(Settings).GetProperties(SettingFlags))
            {
                Console.WriteLine("{0}={1}", property.Name, property.GetValue(settings, null));
            }

            if (args.Length > 0)
            {
                // Mono's settings provider saves a setting that still holds its default as an
                // empty value; each value is given again so that Save writes it as it is.
                foreach (SettingsPropertyValue value in settings.PropertyValues)
                {
                    value.PropertyValue = value.PropertyValue;
                }
                settings.Save();
            }
            return 0;
        }
    }
}
