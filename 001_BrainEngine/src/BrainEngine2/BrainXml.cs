/*
 * Declares an XML file type that keeps a protected XmlDocument for derived classes, and a loader
 * reached through a static shared instance.
 */
using System.Xml;
using System.Xml.Serialization;


namespace BrainEngine.BrainEngine2
{
    public class BrainXmlFile
    {
        
        protected XmlDocument mXmlDoc;

        public BrainXmlFile()
        {
        }
    }

    public class BrainLoader
    {
        public static BrainLoader Singleton = new BrainLoader();

        public BrainLoader()
        {
        }
    }


   
}
