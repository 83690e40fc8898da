/*
 * Keeps one meter between runs. Load deserializes the XML file, or builds a fresh SavedMeter
 * addressed by the id when there is no file. Save writes the whole object back.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace MeterView
{
    public class MeterSettings
    {
        public string MeterAddress = "01";
    }

    /// <summary>
    /// What the program keeps of one meter between runs: its address and its last configuration,
    /// as XML in MeterView/MeterNN.xml under the user's application-data folder.
    /// </summary>
    public class SavedMeter
    {
        public static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MeterView");

        /// <summary>
        /// These are public fields, so XmlSerializer writes them as the settings and config
        /// elements.
        /// </summary>
        public MeterSettings settings = new MeterSettings();
        public Config config = new Config();

        public static string FileName(int meterId)
        {
            // The id is padded to two digits, so meter 1 gives Meter01.xml.
            return Path.Combine(Folder, "Meter" + meterId.ToString("00") + ".xml");
        }

        public static SavedMeter Load(int meterId)
        {
            if (!File.Exists(FileName(meterId)))
            {
                SavedMeter saved = new SavedMeter();
                // A new meter takes its id as its address, so meter 7 gets "07".
                saved.settings.MeterAddress = meterId.ToString("00");
                return saved;
            }
            using (FileStream fs = new FileStream(FileName(meterId), FileMode.Open))
            {
                return (SavedMeter)new XmlSerializer(typeof(SavedMeter)).Deserialize(fs);
            }
        }

        public void Save(int meterId)
        {
            Directory.CreateDirectory(Folder);
            // FileMode.Create truncates an existing file, so no bytes of a longer earlier save
            // remain.
            using (FileStream fs = new FileStream(FileName(meterId), FileMode.Create))
            {
                new XmlSerializer(typeof(SavedMeter)).Serialize(fs, this);
            }
        }
    }
}
