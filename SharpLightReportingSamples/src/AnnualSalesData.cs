/*
 * Acts as a report model with a year count fixed at 5, a year that rises by one on every read, and
 * a fresh random sales figure on every read.
 */
using System;
using SharpLightReporting;

namespace SharpLightReportingSamples
{
    public class AnnualSalesData: IReportModel
    {
        private int _lastYear = 2011;

        public int GetRandomSalesFigure
        {
            get
            {
                int eventuallyDelay = 0;
                while (eventuallyDelay < 500000)
                    eventuallyDelay++;

                // The inner draw sets an upper bound between 50 and 999, so the figure falls
                // between 5 and 998.
                return (new Random().Next(5, new Random().Next(50, 1000)));
            }
        }

        public int GetNextYear
        {
            get
            {

                // The first read returns 2012 and the next returns 2013.
                _lastYear = _lastYear + 1;
                return _lastYear;
            }
        }

        public int YearCount
        {
            get
            {
                return 5;
            }
        }



    }
}
