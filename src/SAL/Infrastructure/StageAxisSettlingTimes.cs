/*
 * Maps an axis value to a settling delay in milliseconds. Deserialize reads a default time and a
 * list of value ranges from XML. GetSettlingTime returns the time of the first range that contains
 * the value, or the default if none does. Clone gives the copy its own list of range copies, so a
 * later Deserialize on one object does not add ranges to the other.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Rendario.Applications.SAL.Infrastructure
{
	/// <summary>
	/// Represents the settling times for a particular axis.
	/// </summary>
    [Serializable]
	public class StageAxisSettlingTimes : ICloneable
	{
		// Time to sleep in milliseconds.
		private double defaultSettlingTime = 0;
        /// <summary>
        /// Ranges are never sorted here and are checked in file order, so where ranges overlap the
        /// one read first wins.
        /// </summary>
        private List<ValuePairResult> settlingTimeRanges = new List<ValuePairResult>();

        /// <summary>
        /// Gets the time to delay in milliseconds between move commands
        /// to a particular axis.
        /// </summary>
        public double GetSettlingTime(double axisValue)
        {
            double result = defaultSettlingTime;

            foreach (ValuePairResult settlingTimeRange in settlingTimeRanges)
            {
                // Both bounds are inclusive: with a range 0 to 10 giving 5 ms, an axis value of 10
                // returns 5, while 10.1 falls to the default.
                if ((axisValue >= settlingTimeRange.FirstValue) &&
                    (axisValue <= settlingTimeRange.SecondValue))
                {
                    result = settlingTimeRange.ResultValue;
                    break;
                }
            }

            return result;
        }

        #region IDeserialize Members

        /// <summary>
        /// New ranges are appended to the existing list, so a second call keeps the first call's
        /// ranges. A missing or unparsable DefaultSettlingTime attribute becomes a
        /// ConfigurationErrorsException.
        /// </summary>
        public void Deserialize(XmlNode node, string rangeElementName, string minValueAttributeName, string maxValueAttributeName, 
            string settlingTimeAttributeName)
        {
            try
            {
                string innerText = node.Attributes["DefaultSettlingTime"].InnerText;
                defaultSettlingTime = XmlConvert.ToDouble(innerText);
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("Invalid 'DefaultSettlingTime' value", ex);
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                // Child elements with other names are ignored. The caller passes in the element
                // and attribute names, so one class can read differently named range elements.
                if (child.Name == rangeElementName)
                {
                    ValuePairResult settlingTimeRange = new ValuePairResult();
                    settlingTimeRange.Deserialize(child, minValueAttributeName, maxValueAttributeName, settlingTimeAttributeName);
                    settlingTimeRanges.Add(settlingTimeRange);
                }
            }
        }

        #endregion IDeserialize Members

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone alone would leave the copy sharing the original's range list, so the
            // list is replaced below.
            StageAxisSettlingTimes result = (StageAxisSettlingTimes)this.MemberwiseClone();
            List<ValuePairResult> newSettlingTimeRanges = new List<ValuePairResult>();
            foreach (ValuePairResult original in settlingTimeRanges)
            {
                newSettlingTimeRanges.Add((ValuePairResult)original.Clone());
            }

            result.settlingTimeRanges = newSettlingTimeRanges;

            return result;
        }

        #endregion ICloneable Members
    }
}
