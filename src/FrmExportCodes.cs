/*
 * Writes the database's project codes, resource codes and UDF types and codes into one workbook
 * with three sheets, in the layouts the Import Codes window reads back. Each loader returns a
 * dictionary of ids to pipe-separated strings, which are split and placed by position; code rows
 * look up their type, and resource codes their parent, by id in the loaded dictionaries. The
 * workbook is built in memory and written to disk only after all three sheets are filled, so a
 * failure on the way writes no file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlmeVo.Shares;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace AlmeVo
{
    public class FrmExportCodes : Form
    {
        private Button btnExport;
        private Label lblResult;
        private Settings_Util settings;
        /// <summary>
        /// constructor method
        /// </summary>
        public FrmExportCodes()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            btnExport = new Button();
            lblResult = new Label();
            this.SuspendLayout();
            // 
            // btnExport
            // 
            btnExport.BackColor = Color.PapayaWhip;
            btnExport.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExport.ForeColor = Color.DarkRed;
            btnExport.Location = new Point(12, 19);
            btnExport.Name = "btnExport";
            btnExport.Size = new Size(113, 29);
            btnExport.TabIndex = 0;
            btnExport.Text = "Export...";
            btnExport.UseVisualStyleBackColor = false;
            btnExport.Click += new EventHandler(btnExport_Click);
            // 
            // lblResult
            // 
            lblResult.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblResult.ForeColor = Color.Red;
            lblResult.Location = new Point(12, 65);
            lblResult.Name = "lblResult";
            lblResult.Size = new Size(380, 80);
            lblResult.TabIndex = 1;
            // 
            // FrmExportCodes
            // 
            this.ClientSize = new Size(410, 160);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExport);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmExportCodes";
            this.Text = "Export Codes";
            this.ResumeLayout(false);
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Excel files (*.xlsx)|*.xlsx|Excel 97-2003 files (*.xls)|*.xls";
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            object conn = null;
            string[] s;
            try
            {
                if (settings == null) settings = new Settings_Util();
                string dbType = settings.getSetting("database_type");
                conn = Common.createDBConnection(settings.getConnectionString(), dbType);
                // Only a name ending in ".xls" gets the 97-2003 format; ".xlsx" or any other name
                // gets the newer format.
                IWorkbook book = dlg.FileName.ToLower().EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
                // One sheet per kind of Import Codes, named as the kind and in the row layout its
                // importer takes; a row without a code names a code type.
                Dictionary<int, string> types = PcatVal.loadPcatTypes(conn, dbType);
                ISheet sheet = addRow(book.CreateSheet("Project Codes"), "Id", "Code Type", "Code", "Code Description", "Parent Id");
                foreach (string t in types.Values) addRow(sheet, null, t.Split('|')[0]);
                foreach (KeyValuePair<int, string> v in PcatVal.loadPcatVals(conn, dbType))
                {
                    s = v.Value.Split('|');
                    // Project code string fields by position: 0 code, 1 type id, 3 parent id, 4
                    // description; the type's name is field 0 of its own string.
                    addRow(sheet, v.Key.ToString(), types[Convert.ToInt32(s[1])].Split('|')[0], s[0], s[4], s[3]);
                }
                types = RcatVal.loadRcatTypes(conn, dbType);
                sheet = addRow(book.CreateSheet("Resource Codes"), "Code Description", "Code", "Sequence", "Parent Code", "Code Type", "Code Type Sequence", "Code Length");
                foreach (string t in types.Values)
                {
                    s = t.Split('|');
                    // Type rows fill only the last three columns, leaving Code empty, which is how
                    // the importer tells them from code rows.
                    addRow(sheet, null, null, null, null, s[0], s[1], s[2]);
                }
                Dictionary<int, string> values = RcatVal.loadRcatVals(conn, dbType);
                foreach (string v in values.Values)
                {
                    s = v.Split('|');
                    // An empty parent field leaves the Parent Code cell out; otherwise the parent
                    // id is looked up in the same value dictionary and its code, not its id, is
                    // written.
                    addRow(sheet, s[4], s[0], s[2], s[3].Length > 0 ? values[Convert.ToInt32(s[3])].Split('|')[0] : null, types[Convert.ToInt32(s[1])].Split('|')[0]);
                }
                types = UDF.loadUDFTypes("", conn, dbType);
                sheet = addRow(book.CreateSheet("UDFs"), "Subject Area", "UDF Type", "UDF Name", "Data Type", "Secure Code", "Code", "Code Description");
                foreach (string t in types.Values)
                {
                    s = t.Split('|');
                    addRow(sheet, s[0], s[1], s[2], s[3], s[4]);
                }
                foreach (string v in UDF.loadUDFCodes(conn, dbType).Values)
                {
                    s = v.Split('|');
                    // Field 1 of a UDF type string is the UDF Type text, the value the importer
                    // matches code rows against.
                    addRow(sheet, null, types[Convert.ToInt32(s[1])].Split('|')[1], null, null, null, s[0], s[4]);
                }
                using (FileStream fs = File.Create(dlg.FileName)) book.Write(fs);
                lblResult.Text = "The codes have been exported to " + dlg.FileName;
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "ExportCodes");
            }
            finally
            {
                Common.destroyObject(conn);
            }
        }

        // Adds a row below the last one; an empty value leaves its cell out.
        private static ISheet addRow(ISheet sheet, params string[] values)
        {
            // PhysicalNumberOfRows is the next free index only because rows are appended from 0
            // without gaps; rows with no cells still count, so a header plus three type rows makes
            // the next index 4.
            IRow row = sheet.CreateRow(sheet.PhysicalNumberOfRows);
            for (int i = 0; i < values.Length; i++)
                if (!string.IsNullOrEmpty(values[i])) row.CreateCell(i).SetCellValue(values[i]);
            return sheet;
        }
    }
}
