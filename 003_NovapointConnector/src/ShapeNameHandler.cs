/*
 * Builds and parses names for Tekla shape catalog entries that carry the QTC_ prefix, a task ID
 * and a feature ID. CreateInitialShapeName forms the base name. CreateValidShapeName scans the
 * catalog for names containing it and appends an index in parentheses when any exist.
 * DeconstructShapeName splits such a name back into its parts. Base names are cut to 75
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Catalogs;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;

namespace NovapointConnector
{

    public static class ShapeNameHandler
    {
        private static string _shapeNamePrefix = "QTC_";
        /// <summary>
        /// Takes the highest number between the first '(' and ')' of the collected names and adds
        /// one: after QTC_5_12(2), the next name is QTC_5_12(3). When no parenthesised names were
        /// collected, (1) is appended, after trimming the base to 75 characters if it is longer. A
        /// collected name whose text in parentheses is not an integer makes Convert.ToInt32 throw.
        /// </summary>
        private static string CreateNewDuplicateName(string inputName, List<string> inputDuplicates)
        {
            string output = inputName;
            int indexNumber = 0;
            bool hasDuplicates = false;
            foreach (string dup in inputDuplicates)
            {
                int duplicateNumber = Convert.ToInt32(dup.Split('(')[1].Split(')')[0]);
                if (duplicateNumber>indexNumber)
                {
                    indexNumber = duplicateNumber;
                }
                hasDuplicates = true;
            }
            if (hasDuplicates)
            {
                indexNumber = indexNumber+1;

                output = output + "(" + indexNumber.ToString() + ")";
                return output;
            }
            else
            {
                // if name becomes too long, cut off the end of the name to fit 75 characters
                int testIndex = 1;
                if (inputName.Length >75)
                {
                    output = inputName.Substring(0, 75);

                    return output + "(" + testIndex.ToString() + ")";
                }
                else
                {
                    return output + "(" + testIndex.ToString() + ")";
                }
            }
        }

        private static ShapeItemEnumerator GetTeklaShapeCatalogEnum()
        {
            // A new CatalogHandler is made on each call, so every name check reads the catalog
            // afresh.
            CatalogHandler catalogHandler = new CatalogHandler();

            // get shape items in the catalog
            ShapeItemEnumerator allShapes = catalogHandler.GetShapeItems();

            return allShapes;
        }

        /// <summary>
        /// Returns the desired name unchanged when no catalog shape name contains it; otherwise
        /// returns an indexed variant.
        /// </summary>
        public static string CreateValidShapeName(string currentShapeItemName)
        {
            string desiredShapeName = "";
            string output = "";
            desiredShapeName = currentShapeItemName;

            ShapeItemEnumerator tempCatalog = GetTeklaShapeCatalogEnum();
            AttemptShapeName(tempCatalog, desiredShapeName, out output);

            return output;
        }

        private static void AttemptShapeName(ShapeItemEnumerator inputShapeCatalog, string testShapeItemName, out string validName)
        {
            List<string> allDuplicateNames = new List<string>();

            // getting a list of the existing shape names equal to desired name

            // reset the ienumerator
            inputShapeCatalog.Reset();
            bool hasDuplicates = false;
            // Matching is by substring, so testing QTC_5_1 also counts QTC_5_12 as a duplicate.
            // Only names holding '(' feed the index search, but any match forces an index.
            while (inputShapeCatalog.MoveNext())
            {
                ShapeItem currentShape = inputShapeCatalog.Current;
                if (currentShape != null && currentShape.Name.Contains(testShapeItemName))
                {
                    if(currentShape.Name.Contains('('))
                    {
                        allDuplicateNames.Add(currentShape.Name);
                    }
                    
                    hasDuplicates = true;
                }
            }

            // check if the test name has duplicates
            if (hasDuplicates)
            {
                // create new name and return
                validName = CreateNewDuplicateName(testShapeItemName,allDuplicateNames);
                return;
            }
            // name not needed to be indexed to be unique, proceed as usual
            validName = testShapeItemName;
        }

        /// <summary>
        /// For QTC_5_12(3), splitting on '_' gives QTC, 5 and 12(3). The task ID is 5, the feature
        /// ID is 12, and the duplicate number is 3, the single character after the first '('. Names
        /// without the prefix, or with fewer than three parts, return false with all outputs empty.
        /// </summary>
        public static bool DeconstructShapeName(string inputName, out string parentTaskID, out string featureID,out string duplicateNumber)
        {
            parentTaskID = "";
            featureID = "";
            duplicateNumber = "";
            bool result = false;
            if (!IsQTCShape(inputName))
            {
                return false;
            }
            string[] tempSplit = inputName.Split('_');
            if (tempSplit.Length >= 3)
            {
                parentTaskID = tempSplit[1];
                featureID = tempSplit[2].Split('(')[0];
                
                if(inputName.Contains('(') && inputName.Contains(')'))
                {
                    string[] tempNum = inputName.Split('(');
                    if(tempNum.Length >= 2 && tempNum[1].Length>=1)
                    {
                        duplicateNumber = inputName.Split('(')[1][0].ToString();
                    }
                }
                result = true;
            }
            return result;
        }

        public static bool IsQTCShape(string inputName)
        {
            // The prefix test is case-sensitive, so qtc_5_12 is not treated as a connector shape.
            if (!inputName.StartsWith(_shapeNamePrefix))
            {
                return false;
            }
            return true;
        }

        public static string CreateInitialShapeName(QuadriFeature inputFeature)
        {
            // The form is QTC_, the task ID, an underscore, then the feature ID. A longer result
            // is cut to 75 characters, which can truncate the feature ID.
            string shapeName = _shapeNamePrefix + inputFeature.ParentDesignTask.ID.ToString() + "_" + inputFeature.NTCFeature.Id.ToString();
            if (shapeName.Length > 75)
            {
                shapeName = shapeName.Substring(0, 75);
            }
            return shapeName;
        }


    }
}
