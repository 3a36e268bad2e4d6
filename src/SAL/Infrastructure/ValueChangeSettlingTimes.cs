using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Xml;

namespace Rendario.Applications.SAL.Infrastructure
{
    /// <summary>
    /// The settling times to apply for a value change.
    /// </summary>
    [Serializable]
    public class ValueChangeSettlingTimes : IDeserialize, ICloneable
    {
        #region Fields

        // Time to sleep in milliseconds.
        private double defaultSettlingTime = 0;

        /// <summary>
        /// A list of value pairs which contains setting times
        /// for the value transition (ValuePairResult.FirstValue
        /// and ValuePairResult.SecondValue). The time ranges must be ordered
        /// and must not overlap.
        /// </summary>
        private List<ValuePairResult> settlingTimes = new List<ValuePairResult>();

        /// <summary>
        /// Percentage of relative tolerance used when a position in the From, To range
        /// is checked.
        /// </summary>
        private double relativeFromValueTolerance = 0;

        /// <summary>
        /// Percentage of relative tolerance used when the To value
        /// is checked.
        /// </summary>
        private double relativeToValueTolerance = 0;

        #endregion Fields

        #region Public

        /// <summary>
        /// Used for setting the tolerance. The logic is the following (ex: FromTolerance=0.1, ToTolerance=0.2,
        /// Range From, To in Range[X,Y]:
        /// 
        /// X0 = X - |X|*FromTolerance;
        /// X1 = X + |X|*FromTolerance
        /// Y0 = Y - |Y|*ToTolerance;
        /// Y1 = Y + |Y|*ToTolerance;
        /// 
        /// Then when getting time check:
        /// 
        /// if from is >= X0 and <= X1 and to is >=Y0 and <= Y1
        /// {
        ///   return time
        /// }
        ///
        /// </summary>
        public void SetRelativeTolerance(double fromValueTolerance, double toValueTolerance)
        {
            relativeFromValueTolerance = fromValueTolerance;
            relativeToValueTolerance = toValueTolerance;
        }

        /// <summary>
        /// The default setting time
        /// </summary>
        public double DefaultSettlingTime
        {
            get { return defaultSettlingTime; }
            set { defaultSettlingTime = value; }
        }

        /// <summary>
        /// Adds a range.
        /// </summary>
        public void Add(ValuePairResult settlingTime)
        {
            settlingTimes.Add(settlingTime);

            PrepareForUse();
        }

        /// <summary>
        /// Gets the settling time for the specified value.
        /// </summary>
        public double GetSettlingTime(double fromValue, double toValue)
        {
            // NaN marks "no range matched", which keeps a configured result of 0 distinguishable
            // from a miss.
            double result = double.NaN;

            foreach (ValuePairResult valuesWithSettlingTime in settlingTimes)
            {
                // Add the tolerances. No need to add absolute value since from and to are described
                // as different ways. Tolerance can be positive and negative - positive gets us to From value and 
                // to To value based on limits, while negative gets us from limits to specified From and To values.
                double fromValueWithMinTolerance, fromValueWithMaxTolerance;
                // A tolerance of zero or below collapses the window to the exact FirstValue, so
                // from must match exactly.
                if (relativeFromValueTolerance > 0.0)
                {
                    // With FirstValue 100 and tolerance 0.1 the window is 90 to 110, and with
                    // FirstValue -100 it is -110 to -90.
                    fromValueWithMinTolerance = valuesWithSettlingTime.FirstValue - relativeFromValueTolerance * Math.Abs(valuesWithSettlingTime.FirstValue);
                    fromValueWithMaxTolerance = valuesWithSettlingTime.FirstValue + relativeFromValueTolerance * Math.Abs(valuesWithSettlingTime.FirstValue);
                }
                else
                {
                    fromValueWithMinTolerance = valuesWithSettlingTime.FirstValue;
                    fromValueWithMaxTolerance = valuesWithSettlingTime.FirstValue;
                }

                double toValueWithMinTolerance, toValueWithMaxTolerance;
                if (relativeToValueTolerance > 0.0)
                {
                    // With SecondValue 200 and tolerance 0.2 the window is 160 to 240.
                    toValueWithMinTolerance = valuesWithSettlingTime.SecondValue - relativeToValueTolerance * Math.Abs(valuesWithSettlingTime.SecondValue);
                    toValueWithMaxTolerance = valuesWithSettlingTime.SecondValue + relativeToValueTolerance * Math.Abs(valuesWithSettlingTime.SecondValue);
                }
                else
                {
                    toValueWithMinTolerance = valuesWithSettlingTime.SecondValue;
                    toValueWithMaxTolerance = valuesWithSettlingTime.SecondValue;
                }

                // The first entry in sorted order whose widened windows contain both values wins,
                // so overlapping entries resolve to the lowest FirstValue.
                if ((fromValue >= fromValueWithMinTolerance) &&
                    (fromValue <= fromValueWithMaxTolerance) &&
                    (toValue >= toValueWithMinTolerance) &&
                    (toValue <= toValueWithMaxTolerance))
                {
                    result = valuesWithSettlingTime.ResultValue;
                    break;
                }
            }

            if (double.IsNaN(result))
            {
                result = defaultSettlingTime;
            }

            return result;
        }

        #endregion Public

        #region IDeserialize Members

        public void Deserialize(XmlNode node)
        {
            try
            {
                string innerText = node.Attributes["DefaultSettlingTime"].InnerText;
                defaultSettlingTime = Convert.ToDouble(innerText, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("Invalid default settling time", ex);
            }

            // Only "SettlingTime" children are read and any other element is ignored. The same
            // name is used for the child element and for its result attribute.
            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "SettlingTime":
                        {
                            ValuePairResult settlingTime = new ValuePairResult();
                            settlingTime.Deserialize(child, "FromValue", "ToValue", "SettlingTime");
                            this.settlingTimes.Add(settlingTime);
                            break;
                        }
                }
            }

            // Keeps the list sorted after loading, as Add does after each insertion.
            PrepareForUse();
        }

        #endregion IDeserialize Members

        #region ICloneable

        public object Clone()
        {
            ValueChangeSettlingTimes result = (ValueChangeSettlingTimes)this.MemberwiseClone();
            // Each entry is cloned so that later changes to the copy cannot reach this instance.
            List<ValuePairResult> newSettlingTimes = new List<ValuePairResult>(settlingTimes.Count);
            foreach (ValuePairResult original in settlingTimes)
            {
                newSettlingTimes.Add((ValuePairResult)original.Clone());
            }

            result.settlingTimes = newSettlingTimes;
            return result;
        }

        #endregion ICloneable

        private void PrepareForUse()
        {
            // Ordering comes from ValuePairResult.CompareTo, which sorts by FirstValue and then by
            // SecondValue, so ResultValue plays no part.
            settlingTimes.Sort();
        }
    }
}
