/*
 * Holds a pair of bounds, FirstValue and SecondValue, with a result value, read from XML
 * attributes whose names the caller gives. Instances are ordered by FirstValue and then
 * SecondValue, which is the order a list sort of them uses. Two instances are equal when all three
 * values match. Clone is a shallow copy, which copies everything because every field is a double.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Xml;

namespace Rendario.Applications.SAL.Infrastructure
{
    [Serializable]
    public class ValuePairResult : ICloneable, IComparable<ValuePairResult>
	{
		/// <summary>
		/// These are set only by the constructor or Deserialize, and the properties expose them
		/// read-only.
		/// </summary>
		private double firstValue;
		private double secondValue;
		private double resultValue;

        #region Properties

        public double FirstValue
		{
			get
			{
				return firstValue;
			}
		}

		public double SecondValue
		{
			get
			{
				return secondValue;
			}
		}

		public double ResultValue
		{
			get
			{
				return resultValue;
			}
		}

        #endregion Properties

        #region Public

        /// <summary>
        /// Leaves all three values at zero until Deserialize fills them.
        /// </summary>
        public ValuePairResult()
        {
        }

        public ValuePairResult(double firstValue, double secondValue, double resultValue)
        {
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.resultValue = resultValue;
        }

        #endregion Public

        #region IComparable<ValuePairResult> Members

        /// <summary>
        /// A tie on FirstValue is broken by SecondValue. resultValue is ignored, so equal bounds
        /// with different results compare as 0. For example, (1,5) sorts before (1,7), which sorts
        /// before (2,0).
        /// </summary>
        public int CompareTo(ValuePairResult other)
        {
            int result = firstValue.CompareTo(other.firstValue);

            if (result == 0)
            {
                result = secondValue.CompareTo(other.secondValue);
            }

            return result;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion ICloneable Members

        #region IDeserialize Members

        /// <summary>
        /// The three attributes are parsed in order. A missing or unparsable one throws a
        /// ConfigurationErrorsException naming that attribute, and any values parsed before it stay
        /// set.
        /// </summary>
        public void Deserialize(XmlNode node, string firstFieldName, string secondFieldName, string resultFieldName)
        {
            try
            {
                string innerText = node.Attributes[firstFieldName].InnerText;
                // Parsing uses the invariant culture, so a dot is the decimal separator.
                firstValue = Convert.ToDouble(innerText, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                string msg = String.Format("Invalid '{0}'", firstFieldName);
                throw new ConfigurationErrorsException(msg, ex);
            }
            try
            {
                string innerText = node.Attributes[secondFieldName].InnerText;
                secondValue = Convert.ToDouble(innerText, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                string msg = String.Format("Invalid '{0}'", secondFieldName);
                throw new ConfigurationErrorsException(msg, ex);
            }
            try
            {
                string innerText = node.Attributes[resultFieldName].InnerText;
                resultValue = Convert.ToDouble(innerText, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                string msg = String.Format("Invalid '{0}'", resultFieldName);
                throw new ConfigurationErrorsException(msg, ex);
            }
        }

        #endregion IDeserialize Members

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ValuePairResult other = obj as ValuePairResult;
            if (other == null)
            {
                return false;
            }

            // For finite doubles, a difference below Double.Epsilon means the values are equal.
            // NaN never matches, not even itself, because any comparison with NaN is false.
            return Math.Abs(firstValue - other.firstValue) < Double.Epsilon &&
                Math.Abs(secondValue - other.secondValue) < Double.Epsilon &&
                Math.Abs(resultValue - other.resultValue) < Double.Epsilon;
        }

        public override int GetHashCode()
        {
            return firstValue.GetHashCode() ^ secondValue.GetHashCode() ^ resultValue.GetHashCode();
        }
    }
}
