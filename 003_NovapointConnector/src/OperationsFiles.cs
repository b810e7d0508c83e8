/*
 * Resolves file locations and reads files for the connector. The extension's template and data
 * folders are built from the XSDATADIR advanced option, and the per-task attribute file lives
 * under the model folder. ImportTemplate re-registers the design task template from the template
 * folder. AttemptLoadSavedAttributesFromFile reads the XML that
 * OperationsAttributes.SaveContentAttributesInFile wrote, and LoadGlobalContentAttributesAsList
 * returns the global attribute file's lines for parsing. Errors come back as strings, either as a
 * return value or through an out parameter.
 */
using Novapoint.Service.TaskConnector;
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Tekla.Structures;
using System.Windows;
using Tekla.Structures.Model;
using System.Xml.Serialization;

namespace NovapointConnector
{
    public static class OperationsFiles
    {
        public static string TeklaTemplateFolderName = @"Tekla Structures Template";
        public static string TeklaDataFolderName = "Data";

        public static string ExtensionName = "Quadri_Connector";

        //Returns the path to the Tekla Template folder
        public static string GetTemplateDirectory()
        {
            string teklaStudyPath = "";
            // The folder path is appended without a separator, so the XSDATADIR value must already
            // end with one.
            TeklaStructuresSettings.GetAdvancedOption("XSDATADIR", ref teklaStudyPath);
            return (teklaStudyPath + @"Environments\common\extensions\" + ExtensionName + @"\" + TeklaTemplateFolderName);
        }

        public static string GetDataDirectory()
        {
            string teklaStudyPath = "";
            TeklaStructuresSettings.GetAdvancedOption("XSDATADIR", ref teklaStudyPath);
            return (teklaStudyPath + @"Environments\common\extensions\" + ExtensionName + @"\" + TeklaDataFolderName);
        }

        /// <summary>
        /// Reads the model's XML settings file and returns the first space-separated word of the
        /// first non-blank Version element found under a Model element. It returns "Unknown" when
        /// the file is missing, the root element differs, or loading fails.
        /// </summary>
        static string GetCurrentTeklaVersion()
        {
            //Get the path to the setup file
            Model baseModel = new Model();
            ModelInfo info = baseModel.GetInfo();

            string setupFilePath = info.ModelPath + "\\TeklaStructuresModel.xml";
            string result = "Unknown";

            if (File.Exists(setupFilePath))
            {
                try
                {
                    XDocument doc = XDocument.Load(setupFilePath);
                    if (doc.Root != null && doc.Root.Name.ToString().Equals("TeklaStructuresModels"))
                    {
                        foreach (XElement mods in doc.Root.Descendants("Model").Descendants())
                        {
                            if (mods.Name.ToString() == "Version")
                            {
                                // Newlines are removed first, so a value of "<token> <rest>"
                                // across lines still gives just "<token>".
                                result = mods.Value.Replace("\n", "").Split(' ').First();
                                if (!string.IsNullOrWhiteSpace(result))
                                {
                                    return result;
                                }
                            }
                        }
                    }

                }
                catch
                {
                    return result;
                }
            }

            return result;
        }

        public static string ImportTemplate()
        {
            string source = GetTemplateDirectory();

            //This will fail if no template, which happens when trying to import new version
            try
            {
                // Unregistering first lets a fresh registration replace an existing one; a failure
                // here is ignored because there may be no template registered yet.
                TaskConnectionManager.UnregisterGeneralDesignTaskTemplate("", TeklaTemplateFolderName);
            }
            catch
            {
                //No template found
            }

            //Try to register the template
            try
            {
                TaskConnectionManager.RegisterGeneralDesignTaskTemplate("", TeklaTemplateFolderName, source);
            }
            catch (Exception e)
            {
                return "Failed to register task template.\nException message: " + e.Message;
            }
            // An empty string means success; callers test for it rather than for an exception.
            return "";
        }

        /// <summary>
        /// Attempts to get the datafile containing the task attribute configuration.
        /// </summary>
        public static TaskAttributeConfiguration AttemptLoadSavedAttributesFromFile(Novapoint.Service.TaskConnector.Task inputTask, out string error)
        {
            error = "";

            //Get the guid
            string guidAsString = inputTask.GUID.ToString();

            Model baseModel = new Model();
            ModelInfo info = baseModel.GetInfo();

            //Open file in read mode
            string path = info.ModelPath + "//" + OperationsFiles.ExtensionName + "//" + "qtc{" + guidAsString + @"}.attrconfig.xml";

            //Check if the datafile exists
            if (File.Exists(path))
            {
                error = "";

                // Create an instance of the XmlSerializer
                XmlSerializer deserializer = new XmlSerializer(typeof(TaskAttributeConfiguration));

                TaskAttributeConfiguration output = new TaskAttributeConfiguration();

                // Create a file stream for reading the XML file
                try
                {
                    using (Stream fs = new FileStream(path, FileMode.Open))
                    {

                        // A read or parse failure leaves output as the empty configuration made
                        // above, with error set, so the caller gets no attributes, not an
                        // exception.
                        output = (TaskAttributeConfiguration)deserializer.Deserialize(fs);
                    }
                }
                catch
                {
                    error = "Failed to load attributes: Could not read file.";
                }

                return output;

            }
            else
            {
                error = "Failed to load attributes: No saved attributes for current selected Quadri Design Task.";
                // A task that has never been saved gets an empty configuration plus a message, so
                // callers should check error to tell this apart from a file with no attributes.
                return new TaskAttributeConfiguration();
            }
        }

        public static List<string> LoadGlobalContentAttributesAsList(out string error)
        {
            error = "";
            List<string> result = new List<string>();


            //Open file in read mode
            string path = GetDataDirectory();

            try
            {
                using (StreamReader sr = new StreamReader(path + "//" + OperationsAttributes.GlobalAttributesFileName))
                {
                    string tempString;
                    while ((tempString = sr.ReadLine()) != null)
                    {
                        // Tabs become spaces so that InstantiateAttributesFromFile, which splits
                        // on spaces only, also separates tab-delimited columns.
                        result.Add(tempString.Replace("\t", " "));
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                // On failure, the caller receives any lines read so far along with the message.
                return result;
            }

            return result;
        }
    }
}
