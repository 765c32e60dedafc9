/*
 * Keeps a list of items in memory and mirrors it to one XML file under the user's application data
 * folder. The list goes through XmlSerializer in both directions. Load takes over a saved list at
 * startup, and Add replaces an item by EAN and rewrites the file at once. Finish renames the file
 * under a time-stamped name and empties the list. Every method works on the single path in
 * AppData, whose folder the constructor creates.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

/// <summary>
/// Inventura, App.Data
/// </summary>

namespace JaldeRo
{
    [Serializable]
    public class ClassInventuraPersist
    {
        /// <summary>
        /// Public so that XmlSerializer writes and reads it. Load replaces the reference, while
        /// Finish clears the existing list in place.
        /// </summary>
        public List<ClassZoznam> zoznam = new List<ClassZoznam>();
        private string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\JaldeRo\Inventura.xml";

        public ClassInventuraPersist()
        {
            // XmlSerializer also runs this constructor while deserializing, so XMLImport creates
            // the folder as well.
            if (!Directory.GetParent(AppData).Exists)
            {
                Directory.GetParent(AppData).Create();
            }
            zoznam = new List<ClassZoznam>();
        }

        public override string ToString()
        {
            // Shows the count and at most the first two items; for example, three items A, B and C
            // give "Pocet=3 -> {A}, {B}".
            return "Pocet=" + zoznam.Count.ToString() + " -> " + (zoznam.Count > 0 ? "{" + zoznam[0].ToString() + "}" : "") + (zoznam.Count > 1 ? ", {" + zoznam[1].ToString() + "}" : "");
        }

        public string XMLExport()
        {
            XmlDocument doc = new XmlDocument();
            // Serializes into a memory stream and reparses the result through XDocument to get
            // indented text. Any failure returns an empty string, and Save writes that string to
            // the file as it is.
            XmlSerializer ser = new XmlSerializer(GetType());
            try
            {
                using (MemoryStream memStm = new MemoryStream())
                {
                    ser.Serialize(memStm, this);

                    memStm.Position = 0;

                    doc.Load(memStm);

                    return System.Xml.Linq.XDocument.Parse(doc.InnerXml).ToString();
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Returns the deserialized object, or null on any failure such as a missing file or
        /// malformed XML. Load casts the result back to this class.
        /// </summary>
        public object XMLImport(string xmlFile)
        {
            XmlSerializer ser = new XmlSerializer(GetType());
            try
            {
                // The file is read whole before deserializing.
                using (MemoryStream memStm = new MemoryStream(System.IO.File.ReadAllBytes(xmlFile)))
                {
                    return ser.Deserialize(memStm);
                }
            }
            catch { }
            return null;
        }

        public void Save()
        {
            File.WriteAllText(AppData, XMLExport());
        }

        public void Load()
        {
            if (System.IO.File.Exists(AppData))
            {
                // Only the list is taken over from the loaded object; an unreadable file is moved
                // aside with the postfix _chyba, so the next Save doesn't write over it.
                ClassInventuraPersist nacitana = (ClassInventuraPersist)XMLImport(AppData);
                if (nacitana == null)
                {
                    // File.Move throws if a file with the same time-stamped name already exists,
                    // which happens when two moves fall within the same second.
                    System.IO.File.Move(AppData, System.IO.Path.GetDirectoryName(AppData) + "\\Inventura" + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + "_chyba.xml");
                }
                else
                {
                    zoznam = nacitana.zoznam;
                }
            }
        }

        public void Finish()
        {
            // uloz zostavu do suboru s postfixom datum+cas a vyprazdni interny zoznam
            if (System.IO.File.Exists(AppData))
            {
                System.IO.File.Move(AppData, System.IO.Path.GetDirectoryName(AppData) + "\\Inventura" + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + ".xml");
            }
            // Only the file is renamed. No new working file exists until the next Add saves one.
            zoznam.Clear();
        }

        public void Add(bool _Rozlievany,string _EAN,string _Nazov,int _Vaha,int _Kusy,float _AlkoholPercenta)
        {
            // Removing every entry with the same EAN first keeps at most one entry per EAN, with
            // the newest one at the end of the list.
            zoznam.RemoveAll(t => t.EAN == _EAN);
            zoznam.Add(new ClassZoznam(_Rozlievany, _EAN, _Nazov, _Vaha, _Kusy, _AlkoholPercenta));
            // Each Add rewrites the whole file, so the file matches the list once Add returns.
            Save();
        }

        /// <summary>
        /// Builds a new list, newest first, and drops the first start entries. For example, A,B,C,D
        /// with start 1 gives C,B,A. A start larger than the count throws ArgumentException.
        /// </summary>
        public List<ClassZoznam> zoznamReverse(int start = 0)
        {
            List<ClassZoznam> list = new List<ClassZoznam>();
            foreach (ClassZoznam rec in zoznam)
            {
                list.Insert(0, rec);
            }
            list.RemoveRange(0, start);
            return list;
        }
    }

    [Serializable]
    public class ClassZoznam
    {
        public bool Rozlievany;
        public string Nazov;
        public string EAN;
        public int Vaha;
        public int Kusy;
        public float AlkoholPercenta;
        /// <summary>
        /// The full constructor stamps local creation time; deserialization fills it from the file
        /// instead.
        /// </summary>
        public DateTime Cas;

        public ClassZoznam()
        {
        }

        public ClassZoznam(bool _Rozlievany, string _EAN, string _Nazov, int _Vaha, int _Kusy, float _AlkoholPercenta)
        {
            Rozlievany = _Rozlievany;
            EAN = _EAN;
            Nazov = _Nazov;
            Vaha = _Vaha;
            Kusy = _Kusy;
            AlkoholPercenta = _AlkoholPercenta;
            Cas = DateTime.Now;
        }

        public override string ToString()
        {
            // The alcohol value shows one decimal, so 40 prints as "40.0". The current culture
            // picks the decimal sign.
            return (Rozlievany ? "Rozlievany" : "Kusovy") + ", EAN=" + EAN + ", Nazov=" + Nazov + ", Vaha=" + Vaha.ToString() + ", Kusy=" + Kusy.ToString() + ", " + AlkoholPercenta.ToString("0.0") + " %";
        }
    }
}
