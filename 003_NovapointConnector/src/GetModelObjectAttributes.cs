/*
 * Reads report properties and user-defined attributes of one Tekla model object and flattens them
 * into name/value string pairs. For each value type (double, integer, string), a helper asks the
 * object for its values, writes each found value into the matching IAttribute and takes that
 * attribute's string form. GetAllGlobalAttributes joins the six lists in a fixed order. It passes
 * the integer UDAs through SwapApplicableIntUDAs, which swaps codes for catalog option labels or
 * date text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;



namespace NovapointConnector
{
    public static class GetModelObjectAttributes
    {
        #region DATATYPES and LOOPS
        /// <summary>
        /// Output order is report doubles, integers and strings, then UDA doubles, integers (after
        /// swapping) and strings; a name found in more than one group appears once per group.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetAllGlobalAttributes(ArrayList reportDoubles,
            ArrayList reportIntegers,
            ArrayList reportCharacters,

            ArrayList udaDoubles,
            ArrayList udaIntegers,
            ArrayList udaCharacters,

            List<IAttribute> inputTargetTypeAttributes,
            List<IAttribute> inputUDATypeAttributes,
            ModelObject inputTeklaObject,             
            List<UserPropertyItem> currentUserPropertyItemCataolog)
        {
            var finalDictionary = new List<KeyValuePair<string, string>>();

            // The three report calls share inputTargetTypeAttributes, and each call overwrites the
            // value of any attribute it matches. Each pair's string is captured at the moment of
            // the match, so later overwrites do not change earlier pairs.
            var tegloaDoubleRepAtts = GetDoubleReportAttributes(reportDoubles, inputTargetTypeAttributes, inputTeklaObject);
            var tegloaIntegerRepAtts = GetIntegerReportAttributes(reportIntegers, inputTargetTypeAttributes, inputTeklaObject);
            var tegloaCharacterRepAtts = GetStringReportAttributes(reportCharacters, inputTargetTypeAttributes, inputTeklaObject);
            
            var tegloaDoubleUDAAtts = GetDoubleUserAttributes(udaDoubles, inputUDATypeAttributes, inputTeklaObject);
            var tegloaIntegerUDAAtts = GetIntegerUserAttributes(udaIntegers, inputUDATypeAttributes, inputTeklaObject);
            var tegloaCharacterUDAAtts = GetStringUserAttributes(udaCharacters, inputUDATypeAttributes, inputTeklaObject);

            finalDictionary.AddRange(tegloaDoubleRepAtts);
            finalDictionary.AddRange(tegloaIntegerRepAtts);
            finalDictionary.AddRange(tegloaCharacterRepAtts);
            finalDictionary.AddRange(tegloaDoubleUDAAtts);
            finalDictionary.AddRange(SwapApplicableIntUDAs(tegloaIntegerUDAAtts, currentUserPropertyItemCataolog));
            finalDictionary.AddRange(tegloaCharacterUDAAtts);
            return finalDictionary;
        }

        static List<KeyValuePair<string, string>> GetDoubleUserAttributes(
            ArrayList inputDoubles,
            List<IAttribute> inputSelectedAttributes,
            ModelObject inputTeklaObject)
        {
            Hashtable udaResults = new Hashtable();
            var resultList = new List<KeyValuePair<string, string>>();

            // GetDoubleUserProperties fills the table with the object's double UDAs. Attributes
            // not in the table are left out, and if the call returns false the list is empty; an
            // attribute named twice in the list yields two pairs.
            if (inputTeklaObject.GetDoubleUserProperties(ref udaResults))
            {
                foreach (IAttribute inputAttribute in inputSelectedAttributes)
                {
                    if (udaResults.ContainsKey(inputAttribute.Name))
                    {
                        // The IAttribute is changed in place before GetMyValueAsString is read, so
                        // the string holds this object's value.
                        inputAttribute.SetDoubleValue((double)udaResults[inputAttribute.Name]);
                        resultList.Add(new KeyValuePair<string, string>(inputAttribute.Name, inputAttribute.GetMyValueAsString()));
                    }
                }
            }
            return resultList;
        }

        //--- STRING UDAs ---//
        static List<KeyValuePair<string, string>> GetStringUserAttributes(ArrayList inputStrings, List<IAttribute> inputAttributes, ModelObject inputTeklaObject)
        {
            Hashtable udaResults = new Hashtable();
            var resultList = new List<KeyValuePair<string, string>>();

            // Same pattern as the double UDAs, for string values taken from
            // GetStringUserProperties.
            if (inputTeklaObject.GetStringUserProperties(ref udaResults))
            {
                foreach (IAttribute inputAttribute in inputAttributes)
                {
                    if (udaResults.ContainsKey(inputAttribute.Name))
                    {
                        inputAttribute.SetStringValue((string)udaResults[inputAttribute.Name]);
                        resultList.Add(new KeyValuePair<string, string>(inputAttribute.Name, inputAttribute.GetMyValueAsString()));
                    }
                }
            }
            return resultList;
        }

        //--- INTEGER UDAs ---//
        static List<KeyValuePair<string, string>> GetIntegerUserAttributes(ArrayList inputIntegers, List<IAttribute> inputAttributes, ModelObject inputTeklaObject)
        {
            Hashtable udaResults = new Hashtable();
            var resultList = new List<KeyValuePair<string, string>>();

            // These pairs are later parsed back by SwapApplicableIntUDAs; if GetMyValueAsString
            // yields text that int.TryParse rejects, the swap leaves the pair unchanged.
            if (inputTeklaObject.GetIntegerUserProperties(ref udaResults))
            {
                foreach (IAttribute inputAttribute in inputAttributes)
                {
                    if (udaResults.ContainsKey(inputAttribute.Name))
                    {
                        inputAttribute.SetIntegerValue((int)udaResults[inputAttribute.Name]);
                        resultList.Add(new KeyValuePair<string, string>(inputAttribute.Name, inputAttribute.GetMyValueAsString()));
                    }
                }
            }
            return resultList;
        }

        //--- DOUBLE REPORT ATTRIBUTES ---//
        static List<KeyValuePair<string, string>> GetDoubleReportAttributes(
            ArrayList inputDoubles,            
            List<IAttribute> inputAttributes,
            ModelObject inputTeklaObject)
        {
            Hashtable reportResults = new Hashtable();
            var resultList = new List<KeyValuePair<string, string>>();

            // Unlike the UDA calls, only the names listed in inputDoubles are requested, so an
            // attribute is reported only if its name is both requested and present in
            // inputAttributes.
            if (inputTeklaObject.GetDoubleReportProperties(inputDoubles, ref reportResults))
            {
                foreach (IAttribute inputAttribute in inputAttributes)
                {
                    if (reportResults.ContainsKey(inputAttribute.Name))
                    {
                        inputAttribute.SetDoubleValue((double)reportResults[inputAttribute.Name]);
                        resultList.Add(new KeyValuePair<string, string>(inputAttribute.Name, inputAttribute.GetMyValueAsString()));
                    }
                }
            }
            return resultList;
        }

        //--- STRING REPORT ATTRIBUTES ---//           
        static List<KeyValuePair<string, string>> GetStringReportAttributes(
            ArrayList inputStrings,
            List<IAttribute> inputAttributes,
            ModelObject inputTeklaObject)
        {
            Hashtable reportResults = new Hashtable();
            var resultList = new List<KeyValuePair<string, string>>();

            // Same requested-names pattern as the double report call, for string values.
            if (inputTeklaObject.GetStringReportProperties(inputStrings, ref reportResults))
            {
                foreach (IAttribute inputAttribute in inputAttributes) 
                {
                    if (reportResults.ContainsKey(inputAttribute.Name))
                    {
                        inputAttribute.SetStringValue((string)reportResults[inputAttribute.Name]);
                        resultList.Add(new KeyValuePair<string, string>(inputAttribute.Name, inputAttribute.GetMyValueAsString()));
                    }
                }
            }
            return resultList;
        }

        //--- INTEGER REPORT ATTRIBUTES ---//
        static List<KeyValuePair<string, string>> GetIntegerReportAttributes(
            ArrayList inputIntegers,
            List<IAttribute> inputAttributes,
            ModelObject inputTeklaObject) 
        {
            Hashtable reportResults = new Hashtable();
            var resultList = new List<KeyValuePair<string, string>>();


            // Same requested-names pattern, for integer values; these pairs are not passed through
            // the catalog swap.
            if (inputTeklaObject.GetIntegerReportProperties(inputIntegers, ref reportResults))
            {
                foreach (IAttribute inputAttribute in inputAttributes)
                {
                    if (reportResults.ContainsKey(inputAttribute.Name))
                    {
                        inputAttribute.SetIntegerValue((int)reportResults[inputAttribute.Name]);
                        resultList.Add(new KeyValuePair<string, string>(inputAttribute.Name, inputAttribute.GetMyValueAsString()));
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns one pair per input pair, in the same order. A value is replaced only when the
        /// UDA name is in the catalog and the value parses as int; every other pair is copied
        /// unchanged.
        /// </summary>
        static List<KeyValuePair<string, string>> SwapApplicableIntUDAs(
            List<KeyValuePair<string, string>> inputIntUDAs,
            List<UserPropertyItem> inputUDACatalog)
        {
            List<KeyValuePair<string, string>> returnList = new List<KeyValuePair<string, string>>();
            var pairsOfIntegerAndOriginalTekla = new List<KeyValuePair<IAttribute, UserPropertyItem>>();
            var fullKeyvalueList = new List<KeyValuePair<int, string>>();
            

            foreach (KeyValuePair<string, string> intUDA in inputIntUDAs)
            {
                if (inputUDACatalog.Exists(o => o.Name == intUDA.Key))
                {
                    // For duplicate catalog names, the first match is used.
                    UserPropertyItem catalogItemMatch = inputUDACatalog.Find(o => o.Name == intUDA.Key);
                    // The shared options list is cleared so that a previous UDA's options are not
                    // read for this one.
                    fullKeyvalueList.Clear();

                    if (int.TryParse(intUDA.Value, out int convertedInt))
                    {
                        // Example: with options {0: No, 1: Yes}, the value "1" becomes "Yes",
                        // while "2" has no option and is kept as "2".
                        if (catalogItemMatch.GetOptions(ref fullKeyvalueList) && fullKeyvalueList.Count > 0)
                        {
                            if (fullKeyvalueList.Exists(o => o.Key == convertedInt))
                            {
                                returnList.Add(new KeyValuePair<string, string>(intUDA.Key, fullKeyvalueList.Find(o => o.Key == convertedInt).Value));
                            }
                            else
                            {
                                returnList.Add(intUDA);
                            }
                        }
                        else                        
                        {
                            // Without options, a date field holds seconds since 1970-01-01; for
                            // example, 86400 becomes 1970-01-02 and is written as 19700102, in
                            // invariant culture so the text does not depend on locale.
                            if (catalogItemMatch.FieldType == UserPropertyFieldTypeEnum.CATALOG_DATE_FIELD)
                            {
                                var posix = new DateTime(1970, 1, 1);
                                posix = posix.AddSeconds(convertedInt);
                                returnList.Add(new KeyValuePair<string, string>(intUDA.Key, posix.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)));
                            }
                            else
                            {
                                returnList.Add(intUDA);
                            }
                        }                        
                    }
                    else
                    {
                        returnList.Add(intUDA);    
                    }
                }
                else
                {
                    returnList.Add(intUDA);
                }
            }
            return returnList;
        }
        #endregion        
    }
}
