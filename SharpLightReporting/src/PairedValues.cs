/*
 * Holds two values of independently chosen types as one mutable pair, set by the constructor and
 * replaceable later through either property.
 */
namespace SharpLightReporting
{
    #region class PairedValues<TA, TB>
    public class PairedValues<TA, TB>
    {
        #region constructor(s)
        /// <summary>
        /// Stores both arguments as given, so null is kept for reference types.
        /// </summary>
        public PairedValues(TA valA, TB valB)
        {
            ValueA = valA;
            ValueB = valB;
        }
        #endregion

        #region property/ies
        public TA ValueA
        {
            get;
            set;
        }

        public TB ValueB
        {
            get;
            set;
        }
        #endregion
    }
    #endregion
} 
