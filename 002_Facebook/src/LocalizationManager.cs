/*
 * Loads one XML string table from Unity Resources, chosen by the device language, and serves
 * lookups by key. The singleton is built on first access, its constructor picks the file and then
 * calls Parse, which fills the dictionary that GetString reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class LocalizationManager
{
    private SystemLanguage m_currentLanguage = SystemLanguage.English;
    private string m_fileName = string.Empty;
    private Dictionary<string, string> m_strings;
    private static LocalizationManager s_instance;

    private LocalizationManager()
    {
        // Only Russian gets its own table; every other system language falls back to the English
        // resource.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
                m_currentLanguage = Application.systemLanguage;
                m_fileName = "userdata/Russian";
                break;

            default:
                m_currentLanguage = SystemLanguage.English;
                m_fileName = "userdata/English";
                break;
        }

        m_strings = new Dictionary<string, string>();
        Parse();
    }

    public static LocalizationManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new LocalizationManager();
            }

            return s_instance;        
        }
    }

    public SystemLanguage CurrentLanguage
    {
        get { return m_currentLanguage; }
    }

    private void Parse()
    {
        var textAsset = Resources.Load<TextAsset>(m_fileName);
        if (textAsset == null)
        {
            throw new System.Exception(string.Format("'{0}' not found!", m_fileName));
        }

        var stringReader = new StringReader(textAsset.text);

        string xml = stringReader.ReadToEnd();
        var XDoc = new XmlDocument();
        // A null resolver keeps LoadXml from fetching external DTDs or entities.
        XDoc.XmlResolver = null;
        XDoc.LoadXml(xml);

        var nodes = XDoc.GetElementsByTagName("s");
        foreach (XmlNode node in nodes)
        {
            // Each s element needs key and value children; a duplicate key makes Add throw, so
            // each key must appear once.
            m_strings.Add(node["key"].InnerText, node["value"].InnerText);
        }
    }

    public string GetString(string key)
    {
        // Only carriage returns and newlines are trimmed from both ends, so "Play\r\n" looks up
        // "Play" but " Play" stays unchanged.
        key = key.Trim(new char[] {'\r', '\n'});
        
        if (m_strings.ContainsKey(key))
        {
            return m_strings[key];
        }
        
        // An unknown key comes back as the trimmed key itself rather than null.
        return key;
    }

}
