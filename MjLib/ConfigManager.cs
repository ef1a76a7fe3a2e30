/*
 * Loads the whole key=value file into a dictionary once, in the constructor, and answers GetValue
 * from memory. SetValue changes the dictionary and then rewrites the full file from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MjLib
{
    /// <summary>
    /// IConfigManager kept in one small file per id (key=value lines) under the user's
    /// application-data folder. Every SetValue writes the file again.
    /// </summary>
    public class ConfigManager : IConfigManager
    {
        private string m_sID;
        private string m_sFilePath;
        private Dictionary<string, string> m_data = new Dictionary<string, string>();

        public ConfigManager(string _id)
        {
            m_sID = _id;
            m_sFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MjLib", _id + ".cfg");

            if (!File.Exists(m_sFilePath)) { return; }
            foreach (string sLine in File.ReadAllLines(m_sFilePath))
            {
                int iPos = sLine.IndexOf('=');
                // The line splits at the first '=', so a value may hold '=' but a key can't. Lines
                // with no '=' or starting with '=' are skipped, and a later duplicate key wins;
                // e.g. "a=b=c" gives key "a", value "b=c".
                if (iPos > 0) { m_data[sLine.Substring(0, iPos)] = sLine.Substring(iPos + 1); }
            }
        }

        public string GetID()
        {
            return m_sID;
        }

        public string GetValue(string _key, string _defaultValue)
        {
            string sValue;
            return m_data.TryGetValue(_key, out sValue) ? sValue : _defaultValue;
        }

        public void SetValue(string _key, string _value)
        {
            m_data[_key] = _value;

            Directory.CreateDirectory(Path.GetDirectoryName(m_sFilePath));
            File.WriteAllLines(m_sFilePath, m_data.Select(kv => kv.Key + "=" + kv.Value));
        }
    }
}
