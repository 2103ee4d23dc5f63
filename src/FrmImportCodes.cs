/*
 * Imports one kind of data, chosen in the drop-down, from a workbook sheet into the configured
 * database. The sheet is first read into a title-to-column map and a list of rows holding strings
 * or DBNull, then the connection is opened and the rows go to the importer for the chosen kind. A
 * non-empty string from the importer is shown as the result, an empty one as success.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AlmeVo.Shares;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace AlmeVo
{
    public class FrmImportCodes : Form
    {
        /// <summary>
        /// The selected index picks the switch case, so item order matters; the item text names the
        /// sheet and the success message.
        /// </summary>
        private ComboBox cboCodes;
        private Button btnImport;
        private Label lblResult;
        private Settings_Util settings;
        /// <summary>
        /// constructor method
        /// </summary>
        public FrmImportCodes()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            cboCodes = new ComboBox();
            btnImport = new Button();
            lblResult = new Label();
            this.SuspendLayout();
            // 
            // cboCodes
            // 
            cboCodes.DropDownStyle = ComboBoxStyle.DropDownList;
            cboCodes.Items.AddRange(new object[] { "Project Codes", "Resource Codes", "UDFs", "UDF Values", "EPS", "OBS", "WBS", "Resources and Roles" });
            cboCodes.Location = new Point(12, 20);
            cboCodes.Name = "cboCodes";
            cboCodes.Size = new Size(250, 28);
            cboCodes.TabIndex = 0;
            cboCodes.SelectedIndex = 0;
            // 
            // btnImport
            // 
            btnImport.BackColor = Color.PapayaWhip;
            btnImport.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnImport.ForeColor = Color.DarkRed;
            btnImport.Location = new Point(280, 19);
            btnImport.Name = "btnImport";
            btnImport.Size = new Size(113, 29);
            btnImport.TabIndex = 1;
            btnImport.Text = "Import...";
            btnImport.UseVisualStyleBackColor = false;
            btnImport.Click += new EventHandler(btnImport_Click);
            // 
            // lblResult
            // 
            lblResult.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblResult.ForeColor = Color.Red;
            lblResult.Location = new Point(12, 65);
            lblResult.Name = "lblResult";
            lblResult.Size = new Size(380, 80);
            lblResult.TabIndex = 2;
            // 
            // FrmImportCodes
            // 
            this.ClientSize = new Size(410, 160);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnImport);
            this.Controls.Add(cboCodes);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmImportCodes";
            this.Text = "Import Codes";
            this.ResumeLayout(false);
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx";
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            string result = "", project = "";
            object conn = null;
            IWorkbook book;
            try
            {
                // The whole file is read into the workbook inside the using block, so the file is
                // closed before any database work starts.
                using (FileStream fs = File.OpenRead(dlg.FileName))
                    book = dlg.FileName.ToLower().EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook(fs) : new XSSFWorkbook(fs);
                // The sheet named as the kind (as Export Codes writes them), else the first one. Its
                // first row holds the column titles, each further row is one importer row with
                // empty cells as DBNull.
                ISheet sheet = book.GetSheet(cboCodes.Text) ?? book.GetSheetAt(0);
                IRow header = sheet.GetRow(0);
                Dictionary<string, int> fields = new Dictionary<string, int>();
                List<object[]> rows = new List<object[]>();
                // LastCellNum is one past the last cell index; a repeated title keeps the later
                // column, and an empty title cell maps to "".
                for (int i = 0; i < header.LastCellNum; i++) fields[Convert.ToString(header.GetCell(i))] = i;
                // LastRowNum is the last row's zero-based index, hence <=; rows absent from the
                // sheet are skipped, not passed as all-DBNull.
                for (int r = 1; r <= sheet.LastRowNum; r++)
                {
                    if (sheet.GetRow(r) == null) continue;
                    object[] row = new object[header.LastCellNum];
                    for (int i = 0; i < row.Length; i++)
                    {
                        ICell cell = sheet.GetRow(r).GetCell(i);
                        // Every row has the header's width even when its own cells stop sooner,
                        // and values arrive as the cell's ToString text, not typed values.
                        row[i] = cell != null && cell.CellType != CellType.Blank ? (object)cell.ToString() : DBNull.Value;
                    }
                    rows.Add(row);
                }
                if (settings == null) settings = new Settings_Util();
                string dbType = settings.getSetting("database_type");
                // The importers take their new ids from the database of Common.sbDestConn.
                Common.sbDestConn = new StringBuilder(settings.getConnectionString());
                conn = Common.createDBConnection(Common.sbDestConn.ToString(), dbType);
                // In the code sheets a row without a code names a code type.
                switch (cboCodes.SelectedIndex)
                {
                    case 0:
                        result = PcatVal.addProjectCodes(rows.FindAll(r => r[2] == DBNull.Value).ConvertAll(r => Convert.ToString(r[1])), rows.FindAll(r => r[2] != DBNull.Value), conn, dbType);
                        break;
                    case 1:
                        // Example: a type row with Code Type "Trade", sequence 1 and length 10
                        // becomes "Trade|1|10".
                        result = RcatVal.addResourceCodes(rows.FindAll(r => r[1] == DBNull.Value).ConvertAll(r => r[4] + "|" + r[5] + "|" + r[6]), rows.FindAll(r => r[1] != DBNull.Value), conn, dbType);
                        break;
                    case 2:
                        result = UDF.importUDFFromExcel(fields, rows.FindAll(r => r[5] == DBNull.Value), conn, dbType);
                        // A UDF code row names its UDF type in the "UDF Type" column.
                        Dictionary<int, string> udfTypes = UDF.loadUDFTypes("", conn, dbType);
                        // Ids start at the next free udf_code_id and rise by one per code; seq
                        // counts across all code rows, not per type.
                        int nextId = Common.getNextId("udf_code_id", "UDFCODE", Common.sbDestConn.ToString(), dbType), seq = 1;
                        foreach (object[] row in rows.FindAll(r => r[5] != DBNull.Value))
                            foreach (int typeId in udfTypes.Keys)
                                if (udfTypes[typeId].Split('|')[1].Equals(row[1]))
                                {
                                    result = UDF.addUDFCode(nextId++, row[5] + "|" + typeId + "|" + seq++ + "||" + row[6], new Dictionary<int, int>(), new Dictionary<int, int>(), conn, dbType);
                                    break;
                                }
                        break;
                    case 3:
                        // The key columns tell whose values the sheet holds.
                        result = UDF.importUDFFromTask(fields, fields.ContainsKey("rsrc_short_name") ? "RSRC" : (fields.ContainsKey("rsrc_id") ? "TASKRSRC" : "TASK"), rows, conn, dbType);
                        break;
                    case 4:
                        result = EPS.addEPSData(0, rows, conn, dbType);
                        break;
                    case 5:
                        result = OBS.addOBSData(0, rows, conn, dbType);
                        break;
                    case 6:
                        // Cancelling the prompt returns without touching the result label; the
                        // finally block still releases the connection.
                        if (InputBox.Show("Import WBS", "Project ID:", ref project) != DialogResult.OK) return;
                        result = Project.addWBSData(project, rows, conn, dbType);
                        break;
                    case 7:
                        result = Resource.addResourceAndRole(rows, conn, dbType);
                        break;
                }
                lblResult.Text = string.IsNullOrEmpty(result) ? "The " + cboCodes.Text + " have been imported." : result;
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "ImportCodes");
            }
            finally
            {
                Common.destroyObject(conn);
            }
        }
    }
}
