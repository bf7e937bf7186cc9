using System.Collections.Specialized;

namespace DorsaLia
{
    public static class CommonUtils
    {
        /// <summary>
        /// Each argument is KEY=value or a bare KEY, with an optional leading '-' or '/'. Keys are
        /// kept lower-cased by StringDictionary, so they compare ignoring case.
        /// </summary>
        public static StringDictionary parseArguments(string[] args)
        {
            StringDictionary arguments = new StringDictionary();
            foreach (string arg in args)
            {
                string item = arg.TrimStart('-', '/');
                int index = item.IndexOf('=');
                if (index < 0)
                {
                    arguments[item] = "";
                }
                else
                {
                    arguments[item.Substring(0, index)] = item.Substring(index + 1);
                }
            }
            return arguments;
        }
    }
}
