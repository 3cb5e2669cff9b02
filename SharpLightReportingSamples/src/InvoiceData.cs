/*
 * Acts as a report model for one invoice. The constructor fills in the seller and consignee
 * details and five fixed invoice lines. A 1-based cursor, CurrentPos, selects the current line.
 * SerialNo, Item, Rate and Qty read that line, and ProductBarCodePic renders the current item name
 * as a Code 128 barcode returned as PNG bytes. MoveFirst resets the cursor, and MoveNext advances
 * it, wrapping back to the first line after the last.
 */
using SharpLightReporting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Spire.Barcode;
namespace SharpLightReportingSamples
{
    public class InvoiceData : IReportModel
    {
        //Company Info
        private string _CompanyName;
        private string _CompanyAddressLine1;
        private string _CompanyAddressLine2;
        private string _CompanyState;
        private string _CompanyCity;
        private string _CompanyCountry;

        //Consignee Info
        private string _ConsigneeName;
        private string _ConsigneeAddress;

        //Invoice lines
        List<InvoiceLine> InvoiceLines = new List<InvoiceLine>();

        /// <summary>
        /// This is 1-based. Every line getter reads index CurrentPos - 1, so position 1 is the
        /// first list entry.
        /// </summary>
        private int CurrentPos = 1;

        //Constructor
        public InvoiceData()
        {
            //Manually setting up values, which normally will come from database
            this.CompanyName = "Bargain Grocery Ltd.";
            this.CompanyAddressLine1 = "My office address line 1";
            this.CompanyAddressLine2 = "My office address line 2";
            this.CompanyState = "Some state";
            this.CompanyCity = "Some city";
            this.CompanyCountry = "Country-My";

            this.ConsigneeName = "General Store";
            this.ConsigneeAddress = "Some Street, Across Town, MyTown, MyState, MyCountry";

            // Each line's Total is Rate times Qty; this line gives 2 × 7 = 14.
            InvoiceLines.Add(new InvoiceLine() { ItemName = "Banana", Qty = 2, Rate = 7, SerialNo = "1"});
            InvoiceLines.Add(new InvoiceLine() { ItemName = "Mangos", Qty = 3, Rate = 4, SerialNo = "2" });
            InvoiceLines.Add(new InvoiceLine() { ItemName = "Grapes", Qty = 2, Rate = 7, SerialNo = "3" });
            InvoiceLines.Add(new InvoiceLine() { ItemName = "Potatos", Qty = 3, Rate = 4, SerialNo = "4" });
            InvoiceLines.Add(new InvoiceLine() { ItemName = "Tomatos", Qty = 3, Rate = 4, SerialNo = "5" });
            
        }

        #region Properties and methods

        //Company info
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        public string CompanyAddressLine1
        {
            get { return _CompanyAddressLine1; }
            set { _CompanyAddressLine1 = value; }
        }
        public string CompanyAddressLine2
        {
            get { return _CompanyAddressLine2; }
            set { _CompanyAddressLine2 = value; }
        }
        public string CompanyState
        {
            get { return _CompanyState; }
            set { _CompanyState = value; }
        }
        public string CompanyCity
        {
            get { return _CompanyCity; }
            set { _CompanyCity = value; }
        }
        public string CompanyCountry
        {
            get { return _CompanyCountry; }
            set { _CompanyCountry = value; }
        }

        //Consignee Info
        public string ConsigneeName
        {
            get { return _ConsigneeName; }
            set { _ConsigneeName = value; }
        }
        public string ConsigneeAddress
        {
            get { return _ConsigneeAddress; }
            set { _ConsigneeAddress = value; }
        }




        //Invoice count
        public int Count
        {
            // Returns 5 with the lines set up in the constructor. MoveNext uses this value as its
            // wrap point.
            get { return (this.InvoiceLines.Count); }
        }

        public string SerialNo
        {
            // At position 1 this returns "1", and at position 5 it returns "5".
            get { return (this.InvoiceLines[CurrentPos-1].SerialNo); }
        }

        public string Item
        {
            get { return (this.InvoiceLines[CurrentPos-1].ItemName); }
        }
        public decimal Rate
        {
            get { return (this.InvoiceLines[CurrentPos-1].Rate); }
        }
        public decimal Qty
        {
            get{ return (this.InvoiceLines[CurrentPos-1].Qty); }
        }

        public byte[] ProductBarCodePic
        {
            get
            { 
                // New settings and a new barcode are produced on every read, so repeated reads at
                // the same position regenerate the same image.
                IBarcodeSettings settings = new BarcodeSettings();

                settings.BackColor = Color.White; 

                //Item, for demo purpose
                settings.Data = Item;
                // Auto leaves the choice of Code 128 character set to the library, based on the
                // item name.
                settings.Code128SetMode= Spire.Barcode.Code128SetMode.Auto;
                settings.Type = BarCodeType.Code128;
                settings.AutoResize = true;

                // The generator is built from the settings filled in above.
                BarCodeGenerator bcg = new BarCodeGenerator(settings);

                //Image to byte array; the image is released once its bytes are taken
                using (Image img = bcg.GenerateImage())
                {
                    return imageToByteArray(img);
                }
            }
        }


        #endregion

        #region Misc functions

        /// <summary>
        /// Always encodes as PNG, whatever the source image's format, and returns the stream's
        /// contents as an array.
        /// </summary>
        private byte[] imageToByteArray(Image imageIn)
        {
            MemoryStream ms = new MemoryStream();
            imageIn.Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }
        #endregion


        #region Movement
        public void MoveFirst()
        {
            // Returns the cursor to the first line without touching any line data.
            CurrentPos = 1;
        }
        public void MoveNext()
        {
            // With five lines, position 3 moves to 4 and position 5 wraps to 1.
            if (CurrentPos < this.Count)
                CurrentPos++;
            else
                CurrentPos=1; 
        }
        #endregion
    }

    /// <summary>
    /// Holds one invoice row as entered. Only Total is derived.
    /// </summary>
    public class InvoiceLine
    {
        private string _SerialNo;
        private string _ItemName;
        private decimal _Rate;
        private decimal _Qty;

        public string SerialNo
        {
            get { return _SerialNo; }
            set { _SerialNo = value; }
        }
        public string ItemName
        {
            get { return _ItemName; }
            set { _ItemName = value; }
        }
        public decimal Rate
        {
            get { return _Rate; }
            set { _Rate = value; }
        }
        public decimal Qty
        {
            get { return _Qty; }
            set { _Qty = value; }
        }

        //Computed Property
        public decimal Total
        {
            get
            {
                // For Qty 3 and Rate 4 this gives 12.
                return (this.Rate * this.Qty);
            }
        }


    }
}
