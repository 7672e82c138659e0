/*
 * A progress dialog that applies a list of script objects on a BackgroundWorker started when the
 * form loads. The worker subscribes to each script's GenerateProgress event and calls ActualizarBD
 * in list order. Each event is turned into a percentage and passed through ReportProgress, so the
 * progress bar and label are updated on the UI thread. When the worker ends, by success or by
 * exception, the form closes, and Error tells the owning frmUpdate whether any script failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace LiveUpdate
{
    public partial class frmUpdaterProgress : Form
    {
        private bool _error = false;
        private List<AFileSqlUpdate> listSqlUpdater = null;
        
        public bool Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public List<AFileSqlUpdate> ListSqlUpdater
        {
            get { return listSqlUpdater; }
            set { listSqlUpdater = value; }
        }        

        public frmUpdaterProgress()
        {
            InitializeComponent();
        }
      
        private void frmUpdaterProgress_Load(object sender, EventArgs e)
        {      
            backgroundWorker1.RunWorkerAsync();                                                   
        }

        public void GenerateProgressEventHandler(object sender, GenerateProgressEventArgs e)
        {
            int porcentaje = 0;
            // With nothing processed the bar shows 0. Otherwise the processed count times 100 is
            // divided, as an integer, by the product of the other two counts. For example, 3
            // processed with counts 2 and 5 gives 300 / 10 = 30.
            if (e.TotalProcesado == 0)
                porcentaje = 0;
            else
                porcentaje = (e.TotalProcesado * 100) / (e.TotalCampos * e.TotalOperaciones);
            backgroundWorker1.ReportProgress(porcentaje);            
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {                
                foreach (AFileSqlUpdate sqlUpdate in listSqlUpdater)
                {                    
                    sqlUpdate.GenerateProgress += new AFileSqlUpdate.CopyProgressEventHandler(GenerateProgressEventHandler);
                    // The number of scripts in the list is passed to each script, which puts it
                    // into its progress events.
                    if (!sqlUpdate.ActualizarBD(listSqlUpdater.Count))
                    {
                        MessageBox.Show("No se pudo actualizar la base de datos. Por favor comuniquese con soporte " +
                            "técnico de Velvanor al 555-0100.", "Actualizacion Base De Datos Seguimiento",
                            MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                        // The loop stops at the first failing script, so later scripts in the list
                        // do not run.
                        throw new Exception("Error al actualizar la base de datos TalviDex");
                    }                                    
                }                
                _error = false;
            }
            catch (Exception exc)
            {
                MyLog.getLog().Error("Error:" + exc.Message);
                MessageBox.Show(exc.Message, "frmUpdaterProgress->backgroundWorker1_DoWork");
                _error = true;                                
                // Rethrowing inside DoWork hands the exception to RunWorkerCompleted through its
                // Error property. _error is already set for the owning form.
                throw exc;
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The form closes in every outcome, which lets ShowDialog in frmUpdate return.
            this.Close();
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // A value outside the bar's range throws here; the catch shows it in a message box
                // instead of ending the update.
                pbCopiandoArchivo.Value = e.ProgressPercentage;
                lblPorcentaje.Text = e.ProgressPercentage.ToString() + " %";                
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }                 
    }
}
