/*
 * Holds string key/value pairs whose keys are checked against an allowed list and a forbidden
 * list. Those lists come from delegate factories given to the constructor or SetRules, or from an
 * XML config file beside the executing assembly. RefreshRules reruns the factories and empties
 * Values and Errors, so rules must be set before values are added. Add maps a key to the spelling
 * stored in a list (FixKeyCase), then accepts or rejects it (ValidateKey), and Load(Dictionary)
 * runs Add over many pairs and reports the errors together. Save and Load(bool) write and read one
 * section per subclass, named from the runtime type name, and AsXML renders the stored pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Reflection;

namespace TaldeTo
{
    // names used while creating forbidden or allowed key lists
    public delegate List<string> delKeyNameFactory();

    /// <summary>
    /// This class is a dictionary that is able to automatically
    /// validate the Fields used to create it based on a pre-set
    /// list of rules
    /// </summary>
    public class ValidatedDictionary
    {
        // this is the list of the fields allowed in this type
        // of dictionary. It should be set up based on allowed
        // table fields

        private delKeyNameFactory _delSavedAllowedKeyFactory;
        /// <summary>
        /// Both saved factories are kept so RefreshRules can call them again later; a null factory
        /// yields an empty list.
        /// </summary>
        private delKeyNameFactory _delSavedForbiddenKeyFactory;
        /// <summary>
        /// When true, a key missing from both lists is accepted as given; when false, only
        /// allowed-list keys pass. A forbidden match rejects the key either way.
        /// </summary>
        private bool _allowUnForbiddenKeys;

        /// <summary>
        /// Entries are compared trimmed and case-insensitively, and the entry's own spelling
        /// becomes the stored key. Protected, so subclasses can fill them; Load(bool) fills them
        /// too.
        /// </summary>
        protected List<string> AllowedKeys;
        protected List<string> ForbiddenKeys;
        /// <summary>
        /// Public, so writes made straight to it skip FixKeyCase and ValidateKey.
        /// </summary>
        public Dictionary<string, string> Values;
        /// <summary>
        /// Grows with each rejected Add; only Load(Dictionary), Clear and RefreshRules empty it.
        /// </summary>
        public List<string> Errors;

        // constructor
        public ValidatedDictionary
            (
                delKeyNameFactory allowedKeyFactory = null, 
                delKeyNameFactory forbiddenKeyFactory = null, 
                bool allowUnForbiddenKeys = false
            )
        {
            _allowUnForbiddenKeys = allowUnForbiddenKeys;
            _delSavedAllowedKeyFactory = allowedKeyFactory;
            _delSavedForbiddenKeyFactory = forbiddenKeyFactory;

            Values = new Dictionary<string, string>();
            Errors = new List<string>();
            // Values and Errors must exist before this call, since RefreshRules ends with Clear.
            RefreshRules();
        }

        static public string FieldList_FileName()
        {
            // Uses the folder of the executing assembly, not the working directory, so Load and
            // Save share one file wherever the process starts.
            return Path.GetDirectoryName(Path.GetFullPath(Assembly.GetExecutingAssembly().Location))
                   + Path.DirectorySeparatorChar + "FieldDefinitions.cfg";
        }


        // load field lists from the cfg file

        public bool Load(bool allowed)
        {
            // The list is emptied before any check, so a false return for a missing file, root or
            // section leaves it empty rather than keeping the previous keys.
            if (allowed)
            {
                AllowedKeys.Clear();
            }
            else
            {
                ForbiddenKeys.Clear();
            }

            var fileName = FieldList_FileName();
            if (!File.Exists(fileName))
            {
                return false;
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);

            if (xmlDoc.GetElementsByTagName("FieldDefinitions").Count <= 0)
            {
                return false;
            }

            var rootElement = xmlDoc.SelectSingleNode("FieldDefinitions");
            if (rootElement == null)
            {
                return false;
            }

            // GetType() gives the runtime type, so each subclass reads its own section; a subclass
            // named Customer reads Customer_Allowed or Customer_Forbidden.
            var sectionName = GetType().Name + (allowed ? "_Allowed" : "_Forbidden");

            var field_section = rootElement.SelectSingleNode(sectionName);
            if (field_section == null)
            {
                return false;
            }

            // A section with no field entries counts as success and leaves the list empty; entries
            // are appended in document order, duplicates included.
            var field_nodes = field_section.SelectNodes("Fields/field");
            if ((field_nodes == null) || (field_nodes.Count == 0))
            {
                return true;
            }

            foreach (XmlNode node in field_nodes)
            {
                if (allowed)
                {
                    AllowedKeys.Add(node.InnerText);
                }
                else
                {
                    ForbiddenKeys.Add(node.InnerText);
                }
            }
            return true;
        }

        // Add values to a predefined dictionary
        public bool Load(Dictionary<string, string> values, bool suppressExceptions = false )
        {
            // Errors from earlier calls are dropped so the outcome reflects only this batch.
            Errors.Clear();

            if (values == null)
            {
                Errors.Add("Error During Load() : provided values list is null");
                if (suppressExceptions)
                {
                    return false;
                }
                throw new ArgumentNullException(string.Join("; ", Errors));
            }

            var errorsEncountered = false;

            foreach (var key in values.Keys)
            {
                // Each pair goes through Add with exceptions suppressed, so every key is tried and
                // valid ones stay in Values even when others fail; the error is raised once at the
                // end.
                var returned = Add(key, values[key], true);

                if (returned) continue;
                errorsEncountered = true;
            }

            if (! errorsEncountered) return true;

            if (suppressExceptions)
            {
                return false;
            }
            // The message joins every error from this batch, so two bad keys give two entries
            // separated by "; ".
            throw new InvalidOperationException(string.Join("; ", Errors));
        }

        // Save the current Allowed or forbidden editable fields
        public void Save(bool allowed, List<string> fields)
        {
            var fileName = FieldList_FileName();
            var sectionName = GetType().Name + (allowed ? "_Allowed" : "_Forbidden");

            var xmlDoc = new XmlDocument();

            // Besides removing the old section, this loads the existing file into xmlDoc, so other
            // sections survive the save; removing first stops the section appearing twice.
            RemoveExistingXmlSection(fileName, xmlDoc, "FieldDefinitions", sectionName);

            // Null here means the file did not exist, so the new document starts with a
            // declaration node.
            if (xmlDoc.DocumentElement == null)
            {
                xmlDoc.AppendChild(xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", ""));
            }

            if (xmlDoc.GetElementsByTagName("FieldDefinitions").Count == 0)
            {
                xmlDoc.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "FieldDefinitions", ""));
            }

            // Writes the layout Load(bool) reads back: the section, then Fields, then one field
            // element per entry.
            CreateAndAppendFieldsSection(fields, xmlDoc, "FieldDefinitions", sectionName);

            xmlDoc.Save(fileName);
        }

        private static void RemoveExistingXmlSection(string fileName, XmlDocument xmlDoc, string rootName, string sectionName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            xmlDoc.Load(fileName);
            if (xmlDoc.GetElementsByTagName(rootName).Count <= 0)
            {
                return;
            }

            var rootElement = xmlDoc.SelectSingleNode(rootName);

            var tableElement = rootElement?.SelectSingleNode(sectionName);

            if (tableElement != null)
            {
                rootElement.RemoveChild(tableElement);
            }
        }

        private static void CreateAndAppendFieldsSection(List<string> fields, XmlDocument xmlDoc, string rootName, string sectionName)
        {
            var rootElement = xmlDoc.SelectSingleNode(rootName);
            // Without the root nothing is appended, and Save writes the document without the new
            // section.
            if (rootElement == null)
            {
                return;
            }

            var newFieldsSection = xmlDoc.CreateElement(sectionName);

            var fieldsElement = xmlDoc.CreateElement("Fields");

            foreach (var field in fields)
            {
                var fieldElement = xmlDoc.CreateElement("field");
                fieldElement.InnerText = field;
                fieldsElement.AppendChild(fieldElement);
            }

            newFieldsSection.AppendChild(fieldsElement);

            rootElement.AppendChild(newFieldsSection);
        }

        // Setup the rules for which fields to include and forbid
        public void SetRules(
            delKeyNameFactory allowedKeyFactory,
            delKeyNameFactory forbiddenKeyFactory = null,
            bool allowUnForbiddenKeys = false
            )
        {
            _allowUnForbiddenKeys = allowUnForbiddenKeys;
            _delSavedAllowedKeyFactory = allowedKeyFactory;
            _delSavedForbiddenKeyFactory = forbiddenKeyFactory;
            // Rerunning the factories also clears Values and Errors, so anything added under the
            // old rules is lost.
            RefreshRules();
        }

        public void RefreshRules()
        {
            // The lists from the previous factory calls may be the factories' own, so they are
            // replaced with empty ones rather than cleared.
            AllowedKeys = new List<string>();
            ForbiddenKeys = new List<string>();

            // call the passed functions (performance hit at application level, but clearer definitions)
            AllowedKeys = _delSavedAllowedKeyFactory != null ? _delSavedAllowedKeyFactory() : new List<string>();
            ForbiddenKeys = _delSavedForbiddenKeyFactory != null ? _delSavedForbiddenKeyFactory() : new List<string>();

            Clear();
        }

        // Add a key-value pair to the dictionary
        public bool Add(string key, string value, bool suppressExceptions = false)
        {
            // A null key becomes empty before lookup. FixKeyCase returns the list spelling:
            // allowed entry "CustomerName" with key " customername" stores under "CustomerName".
            // An unlisted key becomes empty unless unlisted keys are allowed, and the empty key
            // then fails ValidateKey unless a list holds a blank entry.
            var new_key = FixKeyCase(key ?? "");
            if (ValidateKey(new_key))
            {
                // The indexer overwrites, so a repeated key keeps its last value.
                Values[new_key] = value;
                return true;
            }

            // The message carries the mapped key, not the caller's, so an unlisted key shows as
            // empty when unlisted keys are not allowed.
            var error_message = "Error During Add(" + new_key + ", " + value + ") : Invalid Key";
            Errors.Add(error_message);
            if (suppressExceptions)
            {
                return false;
            }
            throw new InvalidOperationException(error_message);
        }

        // Correct the field's case to match the pre-approved case
        private string FixKeyCase(string key)
        {
            // Allowed entries are searched first, so a key listed in both lists gets the allowed
            // spelling; ValidateKey still rejects it through the forbidden list.
            if (AllowedKeys != null)
                foreach (var vk in AllowedKeys)
                {
                    var k = vk.Trim();
                    // Blank entries never match here, so whitespace-only list items cannot capture
                    // a key.
                    if (!string.Equals(k, key.Trim(), StringComparison.OrdinalIgnoreCase) || (k == ""))
                    {
                        continue;
                    }

                    // could be included
                    return vk;
                }

            // A forbidden match returns the listed spelling so ValidateKey will find and reject
            // it.
            if (ForbiddenKeys != null)
                foreach (var item in ForbiddenKeys)
                {
                    var k = item.Trim();
                    if (!string.Equals(k, key.Trim(), StringComparison.OrdinalIgnoreCase) || (k == ""))
                    {
                        continue;
                    }

                    // could be included
                    return item;
                }

            // if here, nothing in allowed or forbidden list
            return _allowUnForbiddenKeys ? key : "";
        }

        // Validates a key against the cases
        private bool ValidateKey(string key)
        {
            // Starts from the unlisted-key policy. An allowed match can only turn it on and a
            // forbidden match can only turn it off, so forbidden wins: with unlisted keys allowed,
            // "Password" on the forbidden list still returns false.
            var key_allowed = _allowUnForbiddenKeys;

            // if no lists, skip
            if (AllowedKeys != null)
            {
                foreach (var k in AllowedKeys)
                {
                    if (string.Equals(k.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        key_allowed = true;
                    }
                }
            }

            // Forbidden entries only matter for a key already accepted, so the scan is skipped for
            // rejected ones.
            if (!key_allowed || (ForbiddenKeys == null))
            {
                return key_allowed;
            }

            foreach (var k in ForbiddenKeys)
            {
                if (string.Equals(k.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    key_allowed = false;
                }
            }

            return key_allowed;
        }

        // erase all keys
        public void Clear()
        {
            // Rules are kept; only the stored pairs and the error list are emptied.
            Values.Clear();
            Errors.Clear();
        }

        // find the value of a case INSENSITIVE key
        public string CaseInsensitiveFind(string key)
        {
            // Get array of keys from dictionary by caseinsensitive search.
            foreach (var actualKey in Values.Keys)
            {
                // Compares trimmed keys ignoring case and returns the first match in enumeration
                // order.
                if (string.Equals(actualKey.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return Values[actualKey];
                }
            }
            // An absent key and a stored empty value both give an empty string.
            return "";
        }

        //  Return an XML version of the key/value pairs
        public string AsXML(List<string> Fields2Skip = null)
        {
            // An empty dictionary yields an empty string rather than any markup.
            if (Values.Keys.Count <= 0)
            {
                return "";
            }

            var Access_XML = new StringBuilder();

            foreach (var vk in Values.Keys)
            {
                var addxml = true;
                if (Fields2Skip != null)
                    foreach (var fs in Fields2Skip)
                    {
                        // Skip names are matched trimmed and case-insensitively, like the keys.
                        if (string.Equals(vk.Trim(), fs.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            addxml = false;
                        }
                    }

                // Null or whitespace values are left out, as well as skipped fields.
                if (!addxml || string.IsNullOrWhiteSpace(Values[vk]))
                {
                    continue;
                }

                // Each value is URL-encoded before being passed to Utility.optionalxml, and the
                // pieces are joined with nothing added between or around them.
                Access_XML.Append(Utility.optionalxml(
                    vk,
                    Utility.UrlEncode(Values[vk])
                    )
                );
            }

            //XML Socket String
            return Access_XML.ToString();
        }
    }
}
