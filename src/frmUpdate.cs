/*
 * A dialog that lists the pending SQL script files for both databases and applies them when the
 * user accepts. On load it makes sure a Sqls folder exists under the application path. It gets one
 * list per database from FileSqlUpdateDA using the versions set by the caller, sorts each list by
 * Version and shows the file names in the grid. If there is nothing to apply, it closes at once.
 * Accept runs the first database's list and then the second's, each in its own frmUpdaterProgress
 * dialog; Error and getCancel report the outcome to UpdateSql.getFrmUpdate after ShowDialog
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace LiveUpdate
{
    public partial class frmUpdate : Form
    {
        /// <summary>
        /// Both lists are filled in frmUpdate_Load. btnOk_Click reads Count on both, so they must
        /// be set before the user can click.
        /// </summary>
        private List<AFileSqlUpdate> _listSeguimiento = null;
        private List<AFileSqlUpdate> _listGenerica = null;

        /// <summary>
        /// These hold the current versions, which the caller sets before ShowDialog. They are
        /// passed to FileSqlUpdateDA when the lists are built.
        /// </summary>
        private int _versionSeguimiento = 0;
        private int _versionGenerica = 0;
        /// <summary>
        /// _error is set when a progress dialog reports failure. _cancel is set by the Cancel
        /// button or by an exception while the scripts are applied.
        /// </summary>
        private bool _error = false;
        private bool _cancel = false;        

        public int VersionGenerica
        {
            get { return _versionGenerica; }
            set { _versionGenerica = value; }
        }

        public int VersionSeguimiento
        {
            get { return _versionSeguimiento; }
            set { _versionSeguimiento = value; }
        }

        public bool Error
        {
            get { return _error; }
            set { _error = value; }
        }        

        public bool getCancel()
        {
            return _cancel;
        }

        public void setCancel(bool cancel)
        {
            _cancel = cancel;
        }      
        
        public frmUpdate()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {                
                // The two lists are applied one after the other, and a failure in the first does
                // not stop the second from running.
                if (_listSeguimiento.Count > 0)
                {
                    frmUpdaterProgress frm = new frmUpdaterProgress();
                    frm.ListSqlUpdater = _listSeguimiento;
                    frm.ShowDialog();
                    if (frm.Error)
                    {
                        MessageBox.Show("No se puedo actualizar la base de datos TalviDex. Comuniquese " +
                            "con soporte. ", "Actualizador Base De Datos Seguimiento", 
                            MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                        this._error = true;
                    }
                }
                if (_listGenerica.Count > 0)
                {
                    frmUpdaterProgress frm = new frmUpdaterProgress();
                    frm.ListSqlUpdater = _listGenerica;
                    frm.ShowDialog();
                    if (frm.Error)
                    {
                        MessageBox.Show("No se puedo actualizar la base de datos TalsaNia. Comuniquese " +
                            "con soporte. ", "Actualizador Base De Datos Seguimiento",
                            MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);                        
                        this._error = true;
                    }
                }
                // The form closes on both success and failure, so the caller reads Error to tell
                // them apart.
                this.Close();               
            }
            catch (Exception exc)
            {
                MyLog.getLog().Error("Error:" + exc.Message);
                MessageBox.Show(exc.Message, "frmUpdate->btnOk_Click");
                MessageBox.Show(exc.Message, "Error actualizando la base de datos.");
                // An exception is recorded as a cancel rather than as Error, but getFrmUpdate
                // treats both the same.
                this.setCancel(true);

            }
        }

        private void frmLoadScriptGenerica(String pathSqlScript)
        {
            _listGenerica = FileSqlUpdateDA.getFileSqlGenerica(pathSqlScript, this._versionGenerica);
            if (_listGenerica.Count > 0)
            {
                // Sort uses AFileSqlUpdate.CompareTo, which orders by Version ascending. For
                // example, versions 5 and 3 compare as 2, so version 3 runs first.
                _listGenerica.Sort();
                llenarGrilla(_listGenerica);
            }
        }

        private void frmLoadScriptSeguimiento(String pathSqlScript)
        {    
            _listSeguimiento = FileSqlUpdateDA.getFileSqlSeguimiento(pathSqlScript, this._versionSeguimiento);            
            if (_listSeguimiento.Count > 0)
            {
                _listSeguimiento.Sort();
                llenarGrilla(_listSeguimiento);
            }
        }

        private void frmUpdate_Load(object sender, EventArgs e)
        {
            // The Sqls folder is created when missing, so the lookups below always have a
            // directory to read.
            string dir = Path.Combine(Configuracion.getAppPath(), "Sqls");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // The grid columns are rebuilt before either list adds rows.
            this.doHeaderGrilla();
            this.frmLoadScriptSeguimiento(dir);
            this.frmLoadScriptGenerica(dir);

            // Closing during Load ends ShowDialog at once with both flags still false.
            if (_listGenerica.Count + _listSeguimiento.Count == 0)
            {
                this.Close();
            }
        }

        private void doHeaderGrilla()
        {    
            this.dgvDirectorio.Rows.Clear();
            this.dgvDirectorio.Columns.Clear();
            this.dgvDirectorio.AllowUserToAddRows = false;
            this.dgvDirectorio.AutoGenerateColumns = false;
            this.dgvDirectorio.AllowUserToDeleteRows = false;

            DataGridViewTextBoxColumn colName = new DataGridViewTextBoxColumn();
            colName.DataPropertyName = "Nombre";
            colName.HeaderText = "Nombre";
            this.dgvDirectorio.Columns.Add(colName);
            colName.Width = 200;            
        }

        private void llenarGrilla(List<AFileSqlUpdate> list)
        {
            // Starting at the current row count lets the second list append after the first. With
            // 2 rows already present, the next script goes to row 2.
            int i = this.dgvDirectorio.Rows.Count;

            foreach (AFileSqlUpdate fileSqlUpdate in list)
            {
                this.dgvDirectorio.Rows.Add();
                // The row's Tag keeps the script object, and only NameFile is displayed.
                this.dgvDirectorio.Rows[i].Tag = fileSqlUpdate;
                this.dgvDirectorio[0, i].Value = fileSqlUpdate.NameFile;
                i++;
            }
        }      

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Close on a modal dialog takes effect only after this handler returns, so the cancel
            // flag set next is in place before ShowDialog returns to the caller.
            this.Close();
            this.setCancel(true);
        }
    }
}
