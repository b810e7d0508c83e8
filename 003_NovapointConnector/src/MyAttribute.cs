/*
 * Defines the attribute objects that the connector selects, evaluates and saves. MyUdaAttribute
 * holds a value that arrives as text. MyGlobalAttribute is built from one whitespace-split line of
 * the global attribute file and maps those tokens by position onto the column names NAME,
 * DATATYPE, UNITTYPE and others; it then formats its typed value according to DATATYPE and
 * UNITTYPE. XMLAttribute and TaskAttributeConfiguration are the XML-serialisable records that save
 * a task's chosen attribute definitions (name, type and target, never values) under the task GUID.
 */
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.Structures.Model;
using System.Xml.Serialization;

namespace NovapointConnector
{
    #region Interfaces
    //http://docs.teklastructures.com/#!PI/AttributeFile_file_samples_and_structure.html?cshid=350802
    public class TaskAttributeConfiguration
    {

        /// <summary>
        /// Holds the GUID string of the task this configuration belongs to; the save and load code
        /// uses it both inside the XML and in the file name.
        /// </summary>
        [XmlElement]
        public string GUID { get; set; } = "";

        [XmlArray]
        public List<XMLAttribute> Attributes { get; set; } = new List<XMLAttribute>();

        public TaskAttributeConfiguration()
        {
        }

    }

    /// <summary>
    /// An attribute whose value is given as a string in the constructor. The typed setters also
    /// refresh StringValue, so GetMyValueAsString always reflects the last value that was set.
    /// </summary>
    public class MyUdaAttribute : IAttribute
    {
        [XmlElement]
        public string Name { get; set; }
        [XmlElement]
        public string VariableType { get; set; } //Legacy
        [XmlElement]
        public string DataType { get; set; }
        [XmlElement]
        public string TargetType { get; set; }


        /// <summary>
        /// Excluded from XML along with the value fields, so a serialised attribute carries only
        /// its definition.
        /// </summary>
        [XmlIgnore]
        private bool HasValue { get; set; }
        [XmlIgnore]
        public string StringValue { get; set; }
        [XmlIgnore]
        public double DoubleValue { get; set; }
        [XmlIgnore]
        public int IntValue { get; set; }

        public void SetDoubleValue(double input)
        {
            this.DoubleValue = input;
            // Keeps StringValue in step with the double, in invariant format, so 2.5 is read back
            // as "2.5".
            this.StringValue = input.ToString(CultureInfo.InvariantCulture);
            HasValue = true;
        }

        public void SetStringValue(string input)
        {
            this.StringValue = input;
            HasValue = true;
        }

        public void SetIntegerValue(int input)
        {
            this.IntValue = input;
            this.StringValue = input.ToString(CultureInfo.InvariantCulture);
            HasValue = true;
        }

        public MyUdaAttribute(string inputName, string value, string inputTargetType, string inputLegacy, string datatype)
        {
            TargetType = inputTargetType;
            Name = inputName;
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                //Should the Uda exist if it has an empty value?
                //This constructor does not create UDAs with faulty values
                //I.E, if there is no value in the attribute, then it should be ignored.
                //The strings must be empty, because the generix value returns the zero
                //as a result from numbers (integers and doubles)
                HasValue = false;
            }
            else { HasValue = true; }
            // Stores the raw text; DoubleValue and IntValue keep their default of zero because
            // nothing here parses the text.
            SetStringValue(value);

            DataType = datatype;
            VariableType = inputLegacy;
        }

        /// <summary>
        /// Returns StringValue when a value has been set and it is not null, and an empty string
        /// otherwise.
        /// </summary>
        public string GetMyValueAsString()
        {
            if (HasValue && this.StringValue != null)
            {
                return this.StringValue;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the definition fields but passes an empty value, so the copy starts without the
        /// original's value.
        /// </summary>
        public IAttribute DeepCopy()
        {
            return new MyUdaAttribute(this.Name, "", this.TargetType, this.VariableType, this.DataType);
        }
    }

    /// <summary>
    /// An attribute defined by a line of the global attribute file. Unlike MyUdaAttribute, its
    /// setters store only the typed field, and GetMyValueAsString reads the field that matches
    /// DataType.
    /// </summary>
    public class MyGlobalAttribute : IAttribute
    {
        [XmlElement]
        public string Name { get; set; }
        [XmlElement]
        public string VariableType { get; set; } //Legacy
        [XmlElement]
        public string DataType { get; set; }
        [XmlElement]
        public string TargetType { get; set; }


        [XmlIgnore]
        private bool HasValue { get; set; }
        [XmlIgnore]
        public string StringValue { get; set; }
        [XmlIgnore]
        public double DoubleValue { get; set; }
        [XmlIgnore]
        public int IntValue { get; set; }

        public void SetDoubleValue(double input)
        {
            this.DoubleValue = input;
            HasValue = true;
        }

        public void SetStringValue(string input)
        {
            this.StringValue = input;
            HasValue = true;
        }

        public void SetIntegerValue(int input)
        {
            this.IntValue = input;
            HasValue = true;
        }

        /// <summary>
        /// Column names in file order. Token i of the input list is stored under name i, so the
        /// tokens ["W", "FLOAT", ...] give NAME=W and DATATYPE=FLOAT.
        /// </summary>
        private List<string> _valueNames = new List<string>() { "NAME",
                                                                "DATATYPE",
                                                                "JUSTIFY",
                                                                "CACHEABLE",
                                                                "LENGTH",
                                                                "DECIMALS",
                                                                "UNITTYPE",
                                                                "UNIT",
                                                                "PRECISION"};

        private Dictionary<string, string> _valueNamesAsDict = new Dictionary<string, string>();
        /// <summary>
        /// Keeps the token list this attribute was built from, so that DeepCopy can rebuild the
        /// dictionary and the Name and DataType fields.
        /// </summary>
        private List<string> _privateListForDeepCopy = new List<string>();

        /// <summary>
        /// Pairs each input token with the column name at the same index; a list shorter than the
        /// names leaves the trailing names, such as UNITTYPE, without an entry.
        /// </summary>
        private void SetValueDict(List<string> inputValue)
        {
            for (int i = 0; i < inputValue.Count; i++)
            {
                _valueNamesAsDict.Add(_valueNames[i], inputValue[i]);
            }
        }

        public MyGlobalAttribute()
        {
        }

        /// <summary>
        /// The first token becomes Name and the second DataType when they are present, and
        /// VariableType is always set to the SYSTEM legacy value. An empty list gives an empty
        /// dictionary with a null Name and DataType.
        /// </summary>
        public MyGlobalAttribute(List<string> inputList)
        {
            _privateListForDeepCopy = inputList;
            SetValueDict(inputList);

            if (inputList.Count > 0)
            {
                this.Name = inputList[0];
            }
            if (inputList.Count > 1)
            {
                this.DataType = inputList[1];
            }

            VariableType = AttributeLegacy.SYSTEM.ToString();
        }

        /// <summary>
        /// Returns an empty string when no data type can be found, when no value was set, or when
        /// the type is none of INTEGER, FLOAT or CHARACTER. It looks for the type in the DataType
        /// property first and then in the DATATYPE column.
        /// </summary>
        public string GetMyValueAsString()
        {
            string datatype = default(string);

            if (DataType != null)
            {
                datatype = DataType;
            }
            else if (GetValueFromDict("DATATYPE") != "")
            {
                datatype = GetValueFromDict("DATATYPE");
            }
            else
            {
                return string.Empty;
            }

            if (!HasValue)
            {
                return string.Empty;
            }

            if (datatype == AttributeDataType.INTEGER.ToString())
            {
                if (_valueNamesAsDict.ContainsKey("UNITTYPE") && _valueNamesAsDict["UNITTYPE"] == "Date")
                {
                    // For a Date unit, IntValue is taken as seconds since the base date and
                    // formatted as yyyyMMdd; 86400 gives the day after the base date.
                    DateTime testDateTime = new DateTime(1970, 1, 1).AddSeconds((double)IntValue);
                    return testDateTime.ToString("yyyyMMdd");
                }
                else
                {
                    return IntValue.ToString();
                }
            }
            else if (datatype == AttributeDataType.FLOAT.ToString())
            {
                string unit = GetValueFromDict("UNITTYPE");

                if (unit != "")
                {
                    if (unit == GlobalAttributeUnit.Length)
                    {
                        // Length values are divided by 1000 and rounded to three decimals, so
                        // 12345.6 becomes "12.346". Area and Volume below do the same with 1e6 and
                        // 1e9.
                        return Math.Round(Convert.ToDouble(DoubleValue) / 1000.0, 3).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (unit == GlobalAttributeUnit.Area)
                    {
                        return Math.Round(Convert.ToDouble(DoubleValue) / 1000000.0, 3).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (unit == GlobalAttributeUnit.Volume)
                    {
                        return Math.Round(Convert.ToDouble(DoubleValue) / 1000000000.0, 3).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (unit == GlobalAttributeUnit.Weight)
                    {
                        return Math.Round(Convert.ToDouble(DoubleValue) / 1.0, 3).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (unit == GlobalAttributeUnit.Weight_per_length)
                    {
                        //Invariant culture cause this number can be small
                        return Math.Round(Convert.ToDouble(DoubleValue) * 1000.0, 3).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (unit == GlobalAttributeUnit.Angle)
                    {
                        // Multiplies by PI/180 and rounds to two decimals, so 90 becomes "1.57".
                        return Math.Round(Convert.ToDouble(DoubleValue) * Math.PI / 180.0, 2).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (unit == GlobalAttributeUnit.Force)
                    {
                        return Math.Round(Convert.ToDouble(DoubleValue) / 1000.0, 3).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // A unit this chain does not recognise keeps its raw value, rounded to
                        // three decimals.
                        return Math.Round(Convert.ToDouble(DoubleValue), 3).ToString(CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // With no UNITTYPE column the value is rounded to a whole number; Math.Round
                    // uses banker's rounding by default, so 2.5 becomes "2".
                    return Math.Round(DoubleValue).ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (datatype == AttributeDataType.CHARACTER.ToString() && this.StringValue != null)
            {
                string unit = GetValueFromDict("UNITTYPE");
                double angle;
                // Text converts only when the unit is Angle and the text parses as an invariant
                // number; "180" becomes "3.142", and any other text is returned unchanged.
                if (unit == GlobalAttributeUnit.Angle && double.TryParse(this.StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out angle))
                {
                    return Math.Round(angle * Math.PI / 180.0, 3).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    return this.StringValue;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string for a missing column, which callers treat as "not present".
        /// </summary>
        public string GetValueFromDict(string key)
        {
            if (this._valueNamesAsDict.ContainsKey(key))
            {
                return this._valueNamesAsDict[key];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads NAME from the parsed columns; this matches Name because both come from the first
        /// token.
        /// </summary>
        public string GetName()
        {
            return GetValueFromDict("NAME");
        }

        public IAttribute DeepCopy()
        {
            // Builds a fresh attribute from the stored token list, so values set through the
            // setters are not carried over.
            return new MyGlobalAttribute(_privateListForDeepCopy);
        }
    }

    /// <summary>
    /// The XML form of an IAttribute; it copies only the four definition strings.
    /// </summary>
    public class XMLAttribute
    {
        [XmlElement]
        public string Name { get; set; }
        [XmlElement]
        public string VariableType { get; set; } //Legacy
        [XmlElement]
        public string DataType { get; set; }
        [XmlElement]
        public string TargetType { get; set; }

        public XMLAttribute()
        {

        }

        public XMLAttribute(IAttribute input)
        {
            this.Name = input.Name;
            this.VariableType = input.VariableType;
            this.DataType = input.DataType;
            this.TargetType = input.TargetType;
        }
    }
    #endregion
}
