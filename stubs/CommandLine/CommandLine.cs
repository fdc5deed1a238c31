// Stand-in for CommandLineParser 1.x (CommandLine.dll): the members PptLauncher and LkUtil use.
// It parses for real: -L value, -Lvalue, --LicenseKey value, --LicenseKey=value, bool switches,
// DefaultValue and Required.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace CommandLine
{
    public abstract class CommandLineOptionsBase
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(string shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public string ShortName { get; }
        public string LongName { get; }
        public string HelpText { get; set; }
        public object DefaultValue { get; set; }
        public bool Required { get; set; }
    }

    public class CommandLineParser
    {
        // Sets the [Option] properties of options from args; false on an unknown option, a missing value or a missing Required option.
        public bool ParseArguments(string[] args, object options)
        {
            var props = options.GetType().GetProperties()
                .Select(p => new { Prop = p, Opt = p.GetCustomAttribute<OptionAttribute>() })
                .Where(x => x.Opt != null).ToList();
            foreach (var x in props.Where(x => x.Opt.DefaultValue != null))
                x.Prop.SetValue(options, x.Opt.DefaultValue);

            var seen = new HashSet<OptionAttribute>();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i], name, value = null;
                bool isLong = arg.StartsWith("--");
                if (isLong)
                {
                    name = arg.Substring(2);
                    int eq = name.IndexOf('=');
                    if (eq >= 0) { value = name.Substring(eq + 1); name = name.Substring(0, eq); }
                }
                else if (arg.Length > 1 && arg[0] == '-')
                {
                    name = arg.Substring(1, 1);
                    if (arg.Length > 2) value = arg.Substring(2);
                }
                else return false;

                var match = props.FirstOrDefault(x => (isLong ? x.Opt.LongName : x.Opt.ShortName) == name);
                if (match == null) return false;
                if (value == null && match.Prop.PropertyType == typeof(bool))
                    value = "true";
                else if (value == null)
                {
                    if (i + 1 >= args.Length) return false;
                    value = args[++i];
                }
                match.Prop.SetValue(options, Convert.ChangeType(value, match.Prop.PropertyType, CultureInfo.InvariantCulture));
                seen.Add(match.Opt);
            }
            return props.All(x => !x.Opt.Required || seen.Contains(x.Opt));
        }
    }
}

namespace CommandLine.Text
{
    // PptLauncher imports this namespace; nothing in it is called.
    public class HelpText
    {
    }
}
