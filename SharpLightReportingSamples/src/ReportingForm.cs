/*
 * Shows a small window with three buttons, each of which produces one Excel report from a
 * template. Every click handler follows the same steps: it creates a ReportEngine, subscribes the
 * form's log handler, fills a template from the Templates folder with a new data model, and then
 * opens the written workbook. The constructor builds and wires the buttons through
 * InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SharpLightReporting;
using System.Diagnostics;

namespace SharpLightReportingSamples
{
    public class ReportingForm : Form
    {
        #region Private variables

        private Button button_Invoice;
        private Button button_AnnualSales;
        private Button button_Catalog;
        private IContainer components = null;

        #endregion

        #region Constructor
        public ReportingForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        private void button_Invoice_Click(object sender, EventArgs e)
        {
            // Each click builds a new engine and a new model. So the sales years restart at 2012
            // and catalog images are read again every time.
            ReportEngine engine = new ReportEngine();
            // The handler is attached before ProcessReport runs, so messages raised while the
            // report is being filled reach the form.
            engine.NotifyReportLogEvent += new ReportEngine.NotifyReportLogDelegate(engine_NotifyReportLogEvent);
            // Paths are relative to the working directory. The template comes from its Templates
            // folder and the result is written there too.
            engine.ProcessReport("Templates\\InvoiceTemp.xlsx", "Invoice.xlsx", new InvoiceData());
            // Opens the result in whatever program is associated with .xlsx files.
            Process.Start("Invoice.xlsx");
        }

        private void engine_NotifyReportLogEvent(string log)
        {
            // Every engine message gets its own modal box, which blocks until it is dismissed.
            MessageBox.Show(log);
        }

        /// <summary>
        /// Follows the same steps as the invoice handler, using the catalog template and model.
        /// </summary>
        private void button_Catalog_Click(object sender, EventArgs e)
        {
            ReportEngine engine = new ReportEngine();
            engine.NotifyReportLogEvent += new ReportEngine.NotifyReportLogDelegate(engine_NotifyReportLogEvent);
            engine.ProcessReport("Templates\\CatalogTemp.xlsx", "Catalog.xlsx", new CatalogData());
            Process.Start("Catalog.xlsx");
        }

        /// <summary>
        /// Follows the same steps again, using the annual sales template and model.
        /// </summary>
        private void button_AnnualSales_Click(object sender, EventArgs e)
        {
            ReportEngine engine = new ReportEngine();
            engine.NotifyReportLogEvent +=new ReportEngine.NotifyReportLogDelegate(engine_NotifyReportLogEvent);
            engine.ProcessReport("Templates\\AnnualSalesTemp.xlsx", "AnnualSales.xlsx", new AnnualSalesData());
            Process.Start("AnnualSales.xlsx");
        }

        #endregion

        #region Dispose
        /// <summary>
        /// The components container is disposed only when disposing is true, before the base form
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Tab order runs Invoice, AnnualSales, Catalog. On screen, Catalog sits at y 41, between
        /// Invoice at 12 and AnnualSales at 70.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Invoice = new System.Windows.Forms.Button();
            this.button_AnnualSales = new System.Windows.Forms.Button();
            this.button_Catalog = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button_Invoice
            // 
            this.button_Invoice.Location = new System.Drawing.Point(12, 12);
            this.button_Invoice.Name = "button_Invoice";
            this.button_Invoice.Size = new System.Drawing.Size(266, 23);
            this.button_Invoice.TabIndex = 0;
            this.button_Invoice.Text = "Show Invoice";
            this.button_Invoice.UseVisualStyleBackColor = true;
            this.button_Invoice.Click += new System.EventHandler(this.button_Invoice_Click);
            // 
            // button_AnnualSales
            // 
            this.button_AnnualSales.Location = new System.Drawing.Point(13, 70);
            this.button_AnnualSales.Name = "button_AnnualSales";
            this.button_AnnualSales.Size = new System.Drawing.Size(265, 23);
            this.button_AnnualSales.TabIndex = 1;
            this.button_AnnualSales.Text = "Show Annual Sales";
            this.button_AnnualSales.UseVisualStyleBackColor = true;
            this.button_AnnualSales.Click += new System.EventHandler(this.button_AnnualSales_Click);
            // 
            // button_Catalog
            // 
            this.button_Catalog.Location = new System.Drawing.Point(13, 41);
            this.button_Catalog.Name = "button_Catalog";
            this.button_Catalog.Size = new System.Drawing.Size(265, 23);
            this.button_Catalog.TabIndex = 2;
            this.button_Catalog.Text = "Show Catalog";
            this.button_Catalog.UseVisualStyleBackColor = true;
            this.button_Catalog.Click += new System.EventHandler(this.button_Catalog_Click);
            // 
            // ReportingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(291, 108);
            this.Controls.Add(this.button_Catalog);
            this.Controls.Add(this.button_AnnualSales);
            this.Controls.Add(this.button_Invoice);
            this.Name = "ReportingForm";
            this.Text = "Reporting Form";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
