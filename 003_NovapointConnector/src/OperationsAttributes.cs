/*
 * Saves, parses and filters attribute definitions. SaveContentAttributesInFile serialises the
 * chosen attributes to a per-task XML file under the model folder, at the same path that
 * OperationsFiles.AttemptLoadSavedAttributesFromFile reads from. InstantiateAttributesFromFile
 * turns the tab-free lines from LoadGlobalContentAttributesAsList into MyGlobalAttribute objects.
 * GetAttributes pulls values out of the block for one object code. The filter helpers select
 * attributes by data type or unit, comparing them with the strings in GlobalAttributeUnit.
 */
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Model;
using Novapoint.Service.TaskConnector;
using Novapoint.Service;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace NovapointConnector
{
    public static class OperationsAttributes
    {
        /// <summary>
        /// The file LoadGlobalContentAttributesAsList reads from the extension's data directory.
        /// </summary>
        public static string GlobalAttributesFileName = "qtc_contentattributes_global_2018i.txt";
        public static string ATTRIBUTETYPE_SYSTEM = "SYSTEM";
        public static string ATTRIBUTETYPE_USERDEFINED = "USERDEFINED";
        public static string NODENAME_SYSTEM = "System attributes";
        public static string NODENAME_USERDEFINED = "User defined attributes";

        /// <summary>
        /// Attempts to save the selected attributes in a file which is located in the model directory.
        /// </summary>
        public static void SaveContentAttributesInFile(ObservableCollection<TreeViewItem> inputSystemAttributes, List<IAttribute> inputAttributes, Novapoint.Service.TaskConnector.Task inputTask, out string error)
        {
            error = "";
            // The file name is built from the task GUID, so each task has one configuration file,
            // and a later save replaces it.
            string guidAsString = inputTask.GUID.ToString();

            List<XMLAttribute> savedAttributes = new List<XMLAttribute>();

            foreach (IAttribute atr in inputAttributes)
            {
                savedAttributes.Add(new XMLAttribute(atr));
            }

            var taskAttributeConfiguration = new TaskAttributeConfiguration() { GUID = guidAsString };
            taskAttributeConfiguration.Attributes.AddRange(savedAttributes);

            // Create an instance of the XmlSerializer
            XmlSerializer serializer = new XmlSerializer(typeof(TaskAttributeConfiguration));

            Model baseModel = new Model();
            ModelInfo info = baseModel.GetInfo();

            // The file goes in an extension subfolder of the model folder, which is created on
            // first save.
            if (!Directory.Exists(info.ModelPath + "//" + OperationsFiles.ExtensionName))
            {
                Directory.CreateDirectory(info.ModelPath + "//" + OperationsFiles.ExtensionName);
            }

            // FileMode.Create empties any existing file. This path must stay identical to the one
            // in AttemptLoadSavedAttributesFromFile, or saved attributes will not be found.
            using (Stream fs = new FileStream(info.ModelPath + "//" + OperationsFiles.ExtensionName + "//" + "qtc{" + guidAsString + @"}.attrconfig.xml", FileMode.Create))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.NewLineHandling = NewLineHandling.Replace;


                // Only serialisation errors are caught and returned through error; exceptions from
                // the directory or FileStream calls above reach the caller.
                try
                {
                    using (XmlWriter writer = XmlWriter.Create(fs, settings))
                    {

                        serializer.Serialize(writer, taskAttributeConfiguration);
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }
        }

        /// <summary>
        /// Finds the header for one object code: three comment lines in a row whose middle line
        /// contains code + " - object". It then collects the lines that follow and start with code.
        /// If no header matches, the search starts at the top of the file.
        /// </summary>
        public static List<string> GetAttributes(List<string> inputContentAttributesFile, string code)
        {
            List<string> result = new List<string>();
            int startIdx = 0;
            // Stops two lines short so that i + 2 stays in range; a list of fewer than three lines
            // skips the header search.
            for (int i = 0; i < inputContentAttributesFile.Count - 2; i++)
            {
                if (inputContentAttributesFile[i].StartsWith("//") && inputContentAttributesFile[i + 1].StartsWith("//")
                    && inputContentAttributesFile[i + 2].StartsWith("//") && inputContentAttributesFile[i + 1].Contains(code + " - object"))
                {
                    startIdx = i + 2;
                    break;
                }
            }

            bool startedCollection = false;

            for (int i = startIdx; i < inputContentAttributesFile.Count; i++)
            {
                if (inputContentAttributesFile[i].StartsWith(code))
                {
                    if (!startedCollection) { startedCollection = true; }

                    // Keeps only the text after the last '=', trimmed, so "P1 = LENGTH" gives
                    // "LENGTH".
                    result.Add(inputContentAttributesFile[i].Split('=').Last().Trim());
                }
                else if (startedCollection)
                {
                    // Collection ends at the first line after the matching run that does not start
                    // with code, so only one contiguous block is returned.
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one attribute for each line of the first contiguous run of lines that are neither
        /// comments nor blank; the first comment or blank line after that run ends the loop.
        /// </summary>
        public static List<MyGlobalAttribute> InstantiateAttributesFromFile(List<string> inputFile)
        {
            bool startedCollecting = false;

            List<MyGlobalAttribute> list = new List<MyGlobalAttribute>();

            foreach (string line in inputFile)
            {
                if (!line.StartsWith("//") && !string.IsNullOrEmpty(line) && !string.IsNullOrWhiteSpace(line))
                {
                    if (!startedCollecting)
                    {
                        startedCollecting = true;
                    }

                    if (startedCollecting)
                    {
                        // Splits on single spaces and drops the empty pieces, so runs of spaces
                        // between columns do not create empty tokens; tabs are already spaces
                        // after LoadGlobalContentAttributesAsList.
                        List<string> tempSplit = line.Split(' ').ToList().Where(y => !string.IsNullOrEmpty(y) && !string.IsNullOrWhiteSpace(y)).ToList();


                        list.Add(new MyGlobalAttribute(tempSplit));
                    }
                }
                else if (startedCollecting)
                {
                    break;
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the names of the attributes whose DataType string equals the enum name, for
        /// example "FLOAT".
        /// </summary>
        public static ArrayList GetAttributesOfType(List<IAttribute> inputAtr, AttributeDataType type)
        {
            ArrayList result = new ArrayList();

            foreach (IAttribute item in inputAtr)
            {
                if (item.DataType == type.ToString())
                {
                    result.Add(item.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the attribute of interest.
        /// </summary>
        public static string GetAttributesWithUnit(List<MyGlobalAttribute> inputAtr, string inputUnit)
        {
            // If several attributes have the unit, the last one in the list wins; if none has it,
            // the result is an empty string.
            string result = "";
            foreach (MyGlobalAttribute item in inputAtr)
            {
                string itemUnit = item.GetValueFromDict("UNITTYPE");

                if (itemUnit != string.Empty && itemUnit == inputUnit)
                {
                    result = item.Name;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Unit names compared with the UNITTYPE column of global attributes; Weight_per_length
    /// contains a slash, so it must match the file's text exactly.
    /// </summary>
    public static class GlobalAttributeUnit
    {
        public static string Length = "Length";
        public static string Area = "Area";
        public static string Volume = "Volume";
        public static string Weight = "Weight";
        public static string Date = "Date";
        public static string Angle = "Angle";
        public static string Moment_of_inertia = "Moment_of_inertia";
        public static string Density = "Density";
        public static string Force = "Force";
        public static string Weight_per_length = "Weight/length";
    }
}
