using System;
using System.Xml;

using SelveVia.ScavAPI.Common;
using SelveVia.ScavAPI.Collections;
using SelveVia.ScavAPI.Tags;

namespace SelveVia.ScavAPI.MMF.InfoElements
{
	/// <summary>
	/// Implements InfoElement collection
	/// </summary>
	public class InfoElementsCollection : SonicCollectionBase
    {
        /// <summary>
        /// Shared instance behind This; created on first access and never reset, so repeated Load
        /// calls add to the same list.
        /// </summary>
        private static InfoElementsCollection _this = null;

        // Collection version as specified in config file
        private string m_sVersion = "00.60.00";

        // De-facto, singleton pattern implementation
        private InfoElementsCollection()
        {
        }
        
        /// <summary>
        /// Singleton instance of the collection
        /// </summary>
        public static InfoElementsCollection This
        {
            get
            {
                // The null check is not locked, so two threads reaching it at once can each build
                // an instance and one of them is lost.
                if(_this==null)
                {
                    _this = new InfoElementsCollection();
                }
                return InfoElementsCollection._this;
            }
        }

        /// <summary>
        /// Collection version
        /// </summary>
        public string Version
        {
            get { return m_sVersion; }
            set { m_sVersion = value; }
        }

        /// <summary>
        /// Read-only info element index
        /// </summary>
        public InfoElement this[int iIndex]
        {
            get
            {
                // Out-of-range indexes give null rather than throwing, so callers must check the
                // result.
                if(iIndex<0 || iIndex>=Count)
                    return null;

                return (InfoElement)m_alObjects[iIndex];
            }
        }

        /// <summary>
        /// Read-only info element by descriptor path
        /// </summary>
        public InfoElement this[DescriptorPath descriptorPath]
        {
            get
            {
                // Returns the first stored element whose path accepts the given one; since several
                // paths may accept it, list order decides which one is returned.
                for(int i=0; i<m_alObjects.Count; i++)
                {
                    InfoElement element = (InfoElement)m_alObjects[i];
                    if(element.DescriptorPath.IsValid(descriptorPath))
                        return element;
                }
                return null;
            }
        }

        /// <summary>
        /// Retrieves tags contained within this collection and
        /// whose all descriptors are specified within given paths
        /// </summary>
        /// <param name="_descriptorPaths">DescriptorPath list used as filter for InfoElements contained within this collection</param>
        /// <returns>Tags contained within this collection and whose all descriptors are specified within given paths</returns>
        public TagInfoCollection GetTags(DescriptorPathList _descriptorPaths)
        {
            TagInfoCollection collection = new TagInfoCollection();

            // With an empty path list this yields the tag of every element for which CanDetermine
            // holds, which GetTags() with no filter relies on.
            for(int i=0; i<Count; i++)
            {
                if(this[i].CanDetermine(_descriptorPaths))
                    collection.Add(this[i].Tag);
            }

            return collection;
        }

        /// <summary>
        /// Retrieves tags contained within this collection and
        /// whose all descriptors are specified within _tags
        /// </summary>
        /// <param name="_tags">Tag list used as filter for InfoElements contained within this collection</param>
        /// <returns>Tags contained within this collection and whose all descriptors are specified within _tags</returns>
        public TagInfoCollection GetTags(TagInfoCollection _tags)
        {
            // Only the descriptors of the given tags act as the filter; the tags themselves are
            // not compared.
            return GetTags(_tags.Descriptors);
        }

        /// <summary>
        /// Retrieves all tags contained within this collection
        /// </summary>
        public TagInfoCollection GetTags()
        {
            return GetTags(DescriptorPathList.CreateList());
        }

        /// <summary>
        /// Check existance of information element with the specified descriptor path
        /// </summary>
        /// <param name="descriptorPath">Descriptors to base InfoElement existance check on.</param>
        /// <returns>true if InfoElement with specified descriptor path exists, false if it does not.</returns>
        public bool IsExists(DescriptorPath descriptorPath)
        {
            // Uses the same matching rule as the path indexer, so this returns true exactly when
            // that indexer returns non-null.
            for(int i=0; i<m_alObjects.Count; i++)
            {
                InfoElement element = (InfoElement)m_alObjects[i];
                if(element.DescriptorPath.IsValid(descriptorPath))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Load InfoElement configuration
        /// </summary>
        /// <param name="sFileName">File name</param>
        /// <returns>true if file successfully loaded, false if not</returns>
        public bool Load(string sFileName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Missing files, unreadable files and malformed XML all surface as a false return
                // from the catch below, with no reason given.
                doc.Load(sFileName);
                return Load(doc.DocumentElement);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Load InfoElement configuration
        /// </summary>
        /// <param name="_node">Configuration XmlNode</param>
        /// <returns>true if file successfully loaded, false if not</returns>
        public bool Load(XmlNode _node)
        {
            // The root name is compared after trimming and lowercasing, so "VRSEConfig" and
            // "vrseconfig" are both accepted.
            if(_node.Name.Trim().ToLower()!="vrseconfig")
                return false;

            XmlNode itemNode = _node["Items"];
            if(itemNode==null)
                return false;

            // The stored version changes only when the attribute is present; otherwise the earlier
            // value is kept.
            XmlAttribute attrVersion = itemNode.Attributes["Version"];
            if(attrVersion!=null)
            {
                m_sVersion = attrVersion.Value.Trim();
            }

            if(itemNode.HasChildNodes)
            {
                for(int index=0; index<itemNode.ChildNodes.Count; index++)
                {                
                    XmlNode child = itemNode.ChildNodes[index];

                    // RawSourceElement entries are skipped whatever their letter case and never
                    // become InfoElements.
                    if(child.Name.Trim().ToLower()=="rawsourceelement")
                        continue;
                        
                    // One bad child is dropped on its own without stopping the load, so a true
                    // return does not mean every item was read.
                    try
                    {
                        InfoElement element = new InfoElement(child);
                        // The first element for a given path wins; later items that IsExists
                        // matches are discarded, and this includes elements loaded by earlier
                        // calls.
                        if(!IsExists(element.DescriptorPath))
                        {
                            Add(element);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Save InfoElement configuration
        /// </summary>
        /// <param name="sFileName">File name</param>
        /// <returns>true if file successfully saved, false if not</returns>
        public bool Save(string sFileName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode root = doc.AppendChild(doc.CreateElement("VRSEConfig"));
                if(!Save(root, doc))
                    return false;

                doc.Save(sFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Save InfoElement configuration
        /// </summary>
        /// <param name="_node">Configuration XmlNode</param>
        /// <param name="_doc">Configuration XmlDocument</param>
        /// <returns>true if file successfully saved, false if not</returns>
        public bool Save(XmlNode _node, XmlDocument _doc)
        {
            try
            {
                // Each element is written back as the item it was loaded from.
                XmlElement itemNode = _doc.CreateElement("Items");
                itemNode.SetAttribute("Version", m_sVersion);
                for(int i=0; i<Count; i++)
                {
                    itemNode.AppendChild(_doc.ImportNode(this[i].Node, true));
                }
                _node.AppendChild(itemNode);
                return true;
            }
            catch
            {
                return false;
            }
        }
	}
}
