/*
 * Finds code or UDF types that share a name and merges them into one, in the Oracle, SQLite or SQL
 * Server database named by the database_type setting. Choosing a category clears the caches and
 * runs a loader, which fills codeTypes, counts names with getCodeTypeNum, lists them through
 * showCodes and caches the values as ^^-joined strings in codeValues. Selecting a type row shows
 * its cached values. Consolidate keeps the last listed type of the focused name, pairs the other
 * types' values with its values by compared text, and passes that to the consolidate method
 * matching the database, which moves, repoints or deletes rows and drops the other types.
 */
using Oracle.ManagedDataAccess.Client;
using AlmeVo.Shares;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AlmeVo
{
    /// <summary>
    /// The handlers share the fields below, and the loading and merging code branches on
    /// cboCodes.Text, so the queries depend on the combo's item texts set in InitializeComponent;
    /// renaming an item changes which branch runs.
    /// </summary>
    public class FrmCheckAllCodes : Form
    {
        private Label label1;
        private ListView lstActvCodes;
        private Label label2;
        private Label lblResult;
        private ColumnHeader CodeName;
        private ColumnHeader Count;
        private ListView lstValues;
        private ColumnHeader value;
        private ColumnHeader description;
        private ColumnHeader UDFType;
        private ColumnHeader Data_type;
        private Button btnMerge;
        private Button btnExit;
        private ComboBox cboCodes;
        /// <summary>
        /// Created in FrmCheckAllCodes_Load before the first category loads; the loaders, the
        /// consolidate methods and btnExit_Click take connections and the database_type setting
        /// from it.
        /// </summary>
        Settings_Util settings;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Type id to display text: the code type name alone for project and resource codes, or
        /// label^^table_name^^udf_type_name^^logical_data_type for UDFs, so the text before the
        /// first ^^ is the name used for grouping.
        /// </summary>
        Dictionary<int, string> codeTypes = new Dictionary<int, string>();
        Dictionary<int, string> projects = new Dictionary<int, string>();
        /// <summary>
        /// One entry per cached value, with the type id first so a type's values are found with
        /// StartsWith(id + "^^"). Code values read typeId^^valueId^^shortName^^name; UDF values
        /// read udf_type_id^^fk_id^^proj_id^^udf_date^^udf_text^^udf_number, with empty fields
        /// where the database holds null.
        /// </summary>
        List<string> codeValues = new List<string>();
        /// <summary>
        /// Name to how many types carry it, rebuilt by getCodeTypeNum on each load with the highest
        /// counts added first.
        /// </summary>
        Dictionary<string, int> codeTypesNum;
        /// <summary>
        /// The designer container is released only when disposing is true, that is on an explicit
        /// Dispose and not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the two list views, the buttons and cboCodes. The type list has four columns,
        /// whose last two cboCodes_SelectedIndexChanged widens for UDFs and hides for codes;
        /// cboCodes is a drop-down list, so its text is one of its seven items once one is
        /// selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lstActvCodes = new System.Windows.Forms.ListView();
            this.CodeName = new System.Windows.Forms.ColumnHeader();
            this.Count = new System.Windows.Forms.ColumnHeader();
            this.UDFType = new System.Windows.Forms.ColumnHeader();
            this.Data_type = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.lblResult = new System.Windows.Forms.Label();
            this.lstValues = new System.Windows.Forms.ListView();
            this.value = new System.Windows.Forms.ColumnHeader();
            this.description = new System.Windows.Forms.ColumnHeader();
            this.btnMerge = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.cboCodes = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Firebrick;
            this.label1.Location = new System.Drawing.Point(14, 24);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Codes";
            // 
            // lstActvCodes
            // 
            this.lstActvCodes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CodeName,
            this.Count,
            this.UDFType,
            this.Data_type});
            this.lstActvCodes.FullRowSelect = true;
            this.lstActvCodes.GridLines = true;
            this.lstActvCodes.Location = new System.Drawing.Point(12, 51);
            this.lstActvCodes.Name = "lstActvCodes";
            this.lstActvCodes.ShowItemToolTips = true;
            this.lstActvCodes.Size = new System.Drawing.Size(466, 375);
            this.lstActvCodes.TabIndex = 1;
            this.lstActvCodes.UseCompatibleStateImageBehavior = false;
            this.lstActvCodes.View = System.Windows.Forms.View.Details;
            this.lstActvCodes.SelectedIndexChanged += new System.EventHandler(this.lstActvCodes_SelectedIndexChanged);
            // 
            // CodeName
            // 
            this.CodeName.Text = "Code Name";
            this.CodeName.Width = 180;
            // 
            // Count
            // 
            this.Count.Text = "Count";
            // 
            // UDFType
            // 
            this.UDFType.Text = "UDF Type";
            this.UDFType.Width = 120;
            // 
            // Data_type
            // 
            this.Data_type.Text = "Data Type";
            this.Data_type.Width = 90;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Firebrick;
            this.label2.Location = new System.Drawing.Point(522, 24);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 20);
            this.label2.TabIndex = 2;
            this.label2.Text = "Code Values";
            // 
            // lblResult
            // 
            this.lblResult.AutoSize = true;
            this.lblResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblResult.ForeColor = System.Drawing.Color.Red;
            this.lblResult.Location = new System.Drawing.Point(24, 450);
            this.lblResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(0, 20);
            this.lblResult.TabIndex = 3;
            // 
            // lstValues
            // 
            this.lstValues.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.value,
            this.description});
            this.lstValues.FullRowSelect = true;
            this.lstValues.GridLines = true;
            this.lstValues.Location = new System.Drawing.Point(485, 51);
            this.lstValues.Name = "lstValues";
            this.lstValues.ShowItemToolTips = true;
            this.lstValues.Size = new System.Drawing.Size(244, 375);
            this.lstValues.TabIndex = 4;
            this.lstValues.UseCompatibleStateImageBehavior = false;
            this.lstValues.View = System.Windows.Forms.View.Details;
            // 
            // value
            // 
            this.value.Text = "Value";
            this.value.Width = 70;
            // 
            // description
            // 
            this.description.Text = "Description";
            this.description.Width = 170;
            // 
            // btnMerge
            // 
            this.btnMerge.BackColor = System.Drawing.Color.PapayaWhip;
            this.btnMerge.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMerge.ForeColor = System.Drawing.Color.DarkRed;
            this.btnMerge.Location = new System.Drawing.Point(745, 91);
            this.btnMerge.Name = "btnMerge";
            this.btnMerge.Size = new System.Drawing.Size(113, 29);
            this.btnMerge.TabIndex = 5;
            this.btnMerge.Text = "Consolidate";
            this.btnMerge.UseVisualStyleBackColor = false;
            this.btnMerge.Click += new System.EventHandler(this.btnMerge_Click);
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.Color.PapayaWhip;
            this.btnExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExit.ForeColor = System.Drawing.Color.DarkRed;
            this.btnExit.Location = new System.Drawing.Point(745, 51);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(113, 29);
            this.btnExit.TabIndex = 6;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = false;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // cboCodes
            // 
            this.cboCodes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCodes.FormattingEnabled = true;
            this.cboCodes.Items.AddRange(new object[] {
            "Project Codes",
            "Resource Codes",
            "Project UDFs",
            "Resource UDFs",
            "Activity UDFs",
            "WBS UDFs",
            "Resource Assignment UDFs"});
            this.cboCodes.Location = new System.Drawing.Point(82, 20);
            this.cboCodes.Name = "cboCodes";
            this.cboCodes.Size = new System.Drawing.Size(340, 28);
            this.cboCodes.TabIndex = 7;
            this.cboCodes.SelectedIndexChanged += new System.EventHandler(this.cboCodes_SelectedIndexChanged);
            // 
            // FrmCheckAllCodes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(868, 494);
            this.Controls.Add(this.cboCodes);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnMerge);
            this.Controls.Add(this.lstValues);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lstActvCodes);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "FrmCheckAllCodes";
            this.Text = "Check and Consolidate Codes or UDFs";
            this.Load += new System.EventHandler(this.FrmCheckAllCodes_Load);
            this.Resize += new System.EventHandler(this.FrmCheckAllCodes_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Only builds the controls; nothing is read from the database until the Load event.
        /// </summary>
        public FrmCheckAllCodes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting SelectedIndex from -1 to 0 raises cboCodes_SelectedIndexChanged, which performs
        /// the first load, so settings has to exist before that assignment.
        /// </summary>
        private void FrmCheckAllCodes_Load(object sender, EventArgs e)
        {
            if (settings == null) settings = new Settings_Util();
            cboCodes.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs two queries on one command: the types of the chosen category, then their values. It
        /// fills codeTypes, codeTypesNum and the type list before reading values, and adds to
        /// codeTypes without clearing it, so a caller must clear the caches first, as
        /// cboCodes_SelectedIndexChanged does, or Dictionary.Add throws on a repeated id. An
        /// exception stops the load where it occurs, keeping whatever was read so far, and is
        /// reported in lblResult and the log.
        /// </summary>
        private void loadFromOracle()
        {
            OracleConnection conn = null;
            OracleCommand cmd = null;
            try
            {
                conn = settings.getOracleConnection();
                string sql;
                // Project and resource codes read their own type tables; every category ending in
                // UDFs reads UDFTYPE filtered by table name; any other text falls back to project
                // codes.
                if (cboCodes.Text.Equals("Project Codes")) sql = "SELECT proj_catg_type_id, proj_catg_type FROM PCATTYPE WHERE 1=1 ORDER BY proj_catg_type";
                else if (cboCodes.Text.Equals("Resource Codes")) sql = "SELECT rsrc_catg_type_id, rsrc_catg_type FROM RCATTYPE WHERE 1=1 ORDER BY rsrc_catg_type";
                else if (cboCodes.Text.EndsWith("UDFs"))
                {
                    string udfType = "";
                    // "Resource Assignment" is tested before "Resource" because "Resource
                    // Assignment UDFs" also starts with "Resource". "Project UDFs" matches none of
                    // these prefixes and reaches the final else, giving PROJECT.
                    if (cboCodes.Text.StartsWith("Resource Assignment")) udfType = "TASKRSRC";
                    else if (cboCodes.Text.StartsWith("Resource")) udfType = "RSRC";
                    else if (cboCodes.Text.StartsWith("Activity")) udfType = "TASK";
                    else if (cboCodes.Text.StartsWith("WBS")) udfType = "PROJWBS";
                    else if (cboCodes.Text.StartsWith("Task Proc")) udfType = "TASKPROC";
                    else if (cboCodes.Text.StartsWith("project Cost")) udfType = "PROJCOST";
                    else if (cboCodes.Text.StartsWith("Procedure Item")) udfType = "PROCITEM";
                    else if (cboCodes.Text.StartsWith("Project Issue")) udfType = "PROJISSU";
                    else udfType = "PROJECT";
                    // Columns 1 to 4 become the cached type text built in the read loop below.
                    sql = "SELECT udf_type_id, udf_type_label, table_name, udf_type_name, logical_data_type FROM UDFTYPE WHERE table_name='" + udfType + "' ORDER BY udf_type_name";
                }
                else sql = "SELECT proj_catg_type_id, proj_catg_type FROM PCATTYPE WHERE 1=1 ORDER BY proj_catg_type";
                cmd = new OracleCommand(sql, conn);
                OracleDataReader sdr = cmd.ExecuteReader();
                // Collects the UDF type ids as a comma list, e.g. "10,12,13", for the IN clause of
                // the values query; for codes it stays empty.
                StringBuilder udfIds = new StringBuilder();
                while (sdr.Read())
                {
                    StringBuilder sb = new StringBuilder(sdr.GetString(1));
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        // For UDFs, table_name, udf_type_name and logical_data_type follow the
                        // label, each behind ^^; showCodes reads back parts 2 and 3, and part 3
                        // later becomes the compare flag in btnMerge_Click.
                        sb.Append("^^").Append(sdr.GetString(2)).Append("^^").Append(sdr.GetValue(3)).Append("^^").Append(sdr.GetValue(4));
                        udfIds.Append(udfIds.Length > 0 ? "," : "").Append(sdr.GetInt32(0));
                    }
                    // Dictionary.Add throws if the same type id were read twice, which the catch
                    // below would report.
                    codeTypes.Add(sdr.GetInt32(0), sb.ToString());
                }
                // The reader is closed before the same command runs the second query.
                sdr.Close();
                // Types are counted and listed before any value is read, so the type list still
                // shows if the values query fails.
                codeTypesNum = getCodeTypeNum(codeTypes);
                //load data into listview
                showCodes(codeTypes, codeTypesNum);
                //load code values into list
                if (cboCodes.Text.Equals("Project Codes")) sql = "SELECT proj_catg_id,proj_catg_type_id, proj_catg_short_name, proj_catg_name FROM PCATVAL WHERE 1=1 ";
                else if (cboCodes.Text.Equals("Resource Codes")) sql = "SELECT rsrc_catg_id,rsrc_catg_type_id, rsrc_catg_short_name,rsrc_catg_name FROM RCATVAL WHERE 1=1";
                else if (cboCodes.Text.EndsWith("UDFs"))
                {
                    // With no UDF types found the IN list becomes "(0)" rather than empty, which
                    // keeps the statement valid.
                    sql = "SELECT fk_id, udf_type_id, proj_id, udf_date, udf_text,udf_number FROM UDFVALUE WHERE udf_type_id in (" + (udfIds.Length > 0 ? udfIds.ToString() : "0") + ")";
                }
                else sql = "SELECT proj_catg_id,proj_catg_type_id, proj_catg_short_name, proj_catg_name FROM PCATVAL WHERE 1=1 ";
                cmd.CommandText = sql;
                sdr = cmd.ExecuteReader();
                while (sdr.Read())
                {
                    StringBuilder sb = new StringBuilder();
                    // The type id (column 1) is written before the row id (column 0), so each
                    // entry begins with its type; the last two parts are short name and name for
                    // codes, or proj_id and udf_date for UDFs.
                    sb.Append(sdr.GetInt32(1)).Append("^^").Append(sdr.GetInt32(0)).Append("^^").Append(sdr.GetValue(2)).Append("^^").Append(sdr.GetValue(3));
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        // udfIds is no longer needed as the id list and is reused to build the
                        // ^^text^^number tail of this row.
                        udfIds = new StringBuilder();
                        // Appends ^^text^^number, with empty strings for database nulls. UDF rows
                        // with the same type and the same date, text and number as a row already
                        // cached are skipped, so only one copy of each value is kept.
                        udfIds.Append("^^").Append(sdr.GetValue(4) != null && sdr.GetValue(4) != DBNull.Value ? sdr.GetString(4) : "").Append("^^").Append(sdr.GetValue(5) != null && sdr.GetValue(5) != DBNull.Value ? sdr.GetValue(5) : "");
                        // Example: a row with no date, text "North" and no number gives the key
                        // "^^^^North^^"; a cached entry of the same type ending in that key marks
                        // this row as a copy.
                        string key = "^^" + sdr.GetValue(3) + udfIds.ToString();
                        // Find scans the whole cache for each row read, so the cost grows with the
                        // number of values kept.
                        string one = codeValues.Find(x => x.StartsWith(sdr.GetInt32(1) + "^^") && x.EndsWith(key));
                        // Find returns null when no entry matches, so only rows with a new key
                        // reach the cache.
                        if (string.IsNullOrEmpty(one))
                        {
                            sb.Append(udfIds.ToString());
                            codeValues.Add(sb.ToString());
                            // Reading stops once more than 8000 distinct UDF values are cached.
                            // Values beyond that, and the skipped copies, are not shown; merging
                            // moves them with the rest of their type.
                            if (codeValues.Count > 8000)
                            {
                                break;
                            }
                        }
                    }
                    else codeValues.Add(sb.ToString());
                }
                sdr.Close();
            }
            catch (Exception ex)
            {

                // Messages mentioning "connection" get an extra hint line; every other failure
                // shows the raw message.
                lblResult.Text = ex.Message + (ex.Message.Contains("connection") ? "\r\nMake sure the database has been set up properly." : "");
                // The second argument tags the log entry with the database it came from.
                Common.writeLog(ex.Message, "CheckAllCodes-Oracle");
            }
        }

        /// <summary>
        /// Same two-query flow as loadFromOracle over a SQLite connection, logged under its own
        /// tag; callers must clear the caches first for the same reason.
        /// </summary>
        private void loadFromSQLite()
        {
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            try
            {
                conn = settings.getSQLiteConnection();
                string sql;
                if (cboCodes.Text.Equals("Project Codes")) sql = "SELECT proj_catg_type_id, proj_catg_type FROM PCATTYPE WHERE 1=1 ORDER BY proj_catg_type";
                else if (cboCodes.Text.Equals("Resource Codes")) sql = "SELECT rsrc_catg_type_id, rsrc_catg_type FROM RCATTYPE WHERE 1=1 ORDER BY rsrc_catg_type";
                else if (cboCodes.Text.EndsWith("UDFs"))
                {
                    string udfType = "";
                    // The longer "Resource Assignment" prefix has to be tested before "Resource",
                    // as in the other loaders.
                    if (cboCodes.Text.StartsWith("Resource Assignment")) udfType = "TASKRSRC";
                    else if (cboCodes.Text.StartsWith("Resource")) udfType = "RSRC";
                    else if (cboCodes.Text.StartsWith("Activity")) udfType = "TASK";
                    else if (cboCodes.Text.StartsWith("WBS")) udfType = "PROJWBS";
                    else if (cboCodes.Text.StartsWith("Task Proc")) udfType = "TASKPROC";
                    else if (cboCodes.Text.StartsWith("project Cost")) udfType = "PROJCOST";
                    else if (cboCodes.Text.StartsWith("Procedure Item")) udfType = "PROCITEM";
                    else if (cboCodes.Text.StartsWith("Project Issue")) udfType = "PROJISSU";
                    else udfType = "PROJECT";
                    sql = "SELECT udf_type_id, udf_type_label, table_name, udf_type_name, logical_data_type FROM UDFTYPE WHERE table_name='" + udfType + "' ORDER BY udf_type_name";
                }
                else sql = "SELECT proj_catg_type_id, proj_catg_type FROM PCATTYPE WHERE 1=1 ORDER BY proj_catg_type";
                cmd = new SQLiteCommand(sql, conn);
                SQLiteDataReader sdr = cmd.ExecuteReader();
                StringBuilder udfIds = new StringBuilder();
                while (sdr.Read())
                {
                    StringBuilder sb = new StringBuilder(sdr.GetString(1));
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        sb.Append("^^").Append(sdr.GetString(2)).Append("^^").Append(sdr.GetValue(3)).Append("^^").Append(sdr.GetValue(4));
                        // Builds the id list for the values query, e.g. "10,12" after two UDF
                        // types.
                        udfIds.Append(udfIds.Length > 0 ? "," : "").Append(sdr.GetInt32(0));
                    }
                    codeTypes.Add(sdr.GetInt32(0), sb.ToString());
                }
                sdr.Close();
                codeTypesNum = getCodeTypeNum(codeTypes);
                //load data into listview
                showCodes(codeTypes, codeTypesNum);
                //load code values into list
                if (cboCodes.Text.Equals("Project Codes")) sql = "SELECT proj_catg_id,proj_catg_type_id, proj_catg_short_name, proj_catg_name FROM PCATVAL WHERE 1=1 ";
                else if (cboCodes.Text.Equals("Resource Codes")) sql = "SELECT rsrc_catg_id,rsrc_catg_type_id, rsrc_catg_short_name,rsrc_catg_name FROM RCATVAL WHERE 1=1";
                else if (cboCodes.Text.EndsWith("UDFs"))
                {
                    sql = "SELECT fk_id, udf_type_id, proj_id, udf_date, udf_text,udf_number FROM UDFVALUE WHERE udf_type_id in (" + (udfIds.Length > 0 ? udfIds.ToString() : "0") + ")";
                }
                else sql = "SELECT proj_catg_id,proj_catg_type_id, proj_catg_short_name, proj_catg_name FROM PCATVAL WHERE 1=1 ";
                cmd.CommandText = sql;
                sdr = cmd.ExecuteReader();
                while (sdr.Read())
                {
                    StringBuilder sb = new StringBuilder();
                    // Same layout as in loadFromOracle: type id, row id, then two more columns, so
                    // lstActvCodes_SelectedIndexChanged and btnMerge_Click can read fields by
                    // position.
                    sb.Append(sdr.GetInt32(1)).Append("^^").Append(sdr.GetInt32(0)).Append("^^").Append(sdr.GetValue(2)).Append("^^").Append(sdr.GetValue(3));
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        udfIds = new StringBuilder();
                        // Null text or number becomes an empty field, so a null and an empty
                        // string give the same key and count as one value.
                        udfIds.Append("^^").Append(sdr.GetValue(4) != null && sdr.GetValue(4) != DBNull.Value ? sdr.GetString(4) : "").Append("^^").Append(sdr.GetValue(5) != null && sdr.GetValue(5) != DBNull.Value ? sdr.GetValue(5) : "");
                        // The key leaves out fk_id and proj_id, so the cached entry for a value
                        // names only the first record found holding it.
                        string key = "^^" + sdr.GetValue(3) + udfIds.ToString();
                        string one = codeValues.Find(x => x.StartsWith(sdr.GetInt32(1) + "^^") && x.EndsWith(key));
                        if (string.IsNullOrEmpty(one))
                        {
                            sb.Append(udfIds.ToString());
                            codeValues.Add(sb.ToString());
                            // The check follows the Add, so the cache ends at 8001 entries when
                            // the stop is reached.
                            if (codeValues.Count > 8000)
                            {
                                break;
                            }
                        }
                    }
                    else codeValues.Add(sb.ToString());
                }
                sdr.Close();
            }
            catch (Exception ex)
            {

                lblResult.Text = ex.Message + (ex.Message.Contains("connection") ? "\r\nMake sure the database has been set up properly." : "");
                Common.writeLog(ex.Message, "CheckAllCodes-SQLite");
            }
        }

        /// <summary>
        /// Same flow as loadFromOracle through settings.getConnection(false); with SqlClient a
        /// reader has to be closed before the command runs again on that connection, unless
        /// multiple active result sets are enabled.
        /// </summary>
        private void loadFromSQLServer()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = settings.getConnection(false);
                string sql;
                if (cboCodes.Text.Equals("Project Codes")) sql = "SELECT proj_catg_type_id, proj_catg_type FROM PCATTYPE WHERE 1=1 ORDER BY proj_catg_type";
                else if (cboCodes.Text.Equals("Resource Codes")) sql = "SELECT rsrc_catg_type_id, rsrc_catg_type FROM RCATTYPE WHERE 1=1 ORDER BY rsrc_catg_type";
                else if (cboCodes.Text.EndsWith("UDFs"))
                {
                    string udfType = "";
                    if (cboCodes.Text.StartsWith("Resource Assignment")) udfType = "TASKRSRC";
                    else if (cboCodes.Text.StartsWith("Resource")) udfType = "RSRC";
                    else if (cboCodes.Text.StartsWith("Activity")) udfType = "TASK";
                    else if (cboCodes.Text.StartsWith("WBS")) udfType = "PROJWBS";
                    else if (cboCodes.Text.StartsWith("Task Proc")) udfType = "TASKPROC";
                    else if (cboCodes.Text.StartsWith("project Cost")) udfType = "PROJCOST";
                    else if (cboCodes.Text.StartsWith("Procedure Item")) udfType = "PROCITEM";
                    else if (cboCodes.Text.StartsWith("Project Issue")) udfType = "PROJISSU";
                    else udfType = "PROJECT";
                    sql = "SELECT udf_type_id, udf_type_label, table_name, udf_type_name, logical_data_type FROM UDFTYPE WHERE table_name='" + udfType + "' ORDER BY udf_type_name";
                }
                else sql = "SELECT proj_catg_type_id, proj_catg_type FROM PCATTYPE WHERE 1=1 ORDER BY proj_catg_type";
                cmd = new SqlCommand(sql, conn);
                SqlDataReader sdr = cmd.ExecuteReader();
                StringBuilder udfIds = new StringBuilder();
                while (sdr.Read())
                {
                    StringBuilder sb = new StringBuilder(sdr.GetString(1));
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        sb.Append("^^").Append(sdr.GetString(2)).Append("^^").Append(sdr.GetValue(3)).Append("^^").Append(sdr.GetValue(4));
                        udfIds.Append(udfIds.Length > 0 ? "," : "").Append(sdr.GetInt32(0));
                    }
                    codeTypes.Add(sdr.GetInt32(0), sb.ToString());
                }
                sdr.Close();
                codeTypesNum = getCodeTypeNum(codeTypes);
                //load data into listview
                showCodes(codeTypes, codeTypesNum);
                //load code values into list
                if (cboCodes.Text.Equals("Project Codes")) sql = "SELECT proj_catg_id,proj_catg_type_id, proj_catg_short_name, proj_catg_name FROM PCATVAL WHERE 1=1 ";
                else if (cboCodes.Text.Equals("Resource Codes")) sql = "SELECT rsrc_catg_id,rsrc_catg_type_id, rsrc_catg_short_name,rsrc_catg_name FROM RCATVAL WHERE 1=1";
                else if (cboCodes.Text.EndsWith("UDFs"))
                {
                    // Every value of the listed UDF types is read; copies are filtered in C#
                    // below, not in SQL.
                    sql = "SELECT fk_id, udf_type_id, proj_id, udf_date, udf_text,udf_number FROM UDFVALUE WHERE udf_type_id in (" + (udfIds.Length > 0 ? udfIds.ToString() : "0") + ")";
                }
                else sql = "SELECT proj_catg_id,proj_catg_type_id, proj_catg_short_name, proj_catg_name FROM PCATVAL WHERE 1=1 ";
                cmd.CommandText = sql;
                sdr = cmd.ExecuteReader();
                while (sdr.Read())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(sdr.GetInt32(1)).Append("^^").Append(sdr.GetInt32(0)).Append("^^").Append(sdr.GetValue(2)).Append("^^").Append(sdr.GetValue(3));
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        udfIds = new StringBuilder();
                        udfIds.Append("^^").Append(sdr.GetValue(4) != null && sdr.GetValue(4) != DBNull.Value ? sdr.GetString(4) : "").Append("^^").Append(sdr.GetValue(5) != null && sdr.GetValue(5) != DBNull.Value ? sdr.GetValue(5) : "");
                        string key = "^^" + sdr.GetValue(3) + udfIds.ToString();
                        // The lambda reads sdr.GetInt32(1) for each entry it tests, so the type
                        // prefix always comes from the row being read.
                        string one = codeValues.Find(x => x.StartsWith(sdr.GetInt32(1) + "^^") && x.EndsWith(key));
                        if (string.IsNullOrEmpty(one))
                        {
                            sb.Append(udfIds.ToString());
                            codeValues.Add(sb.ToString());
                            if (codeValues.Count > 8000)
                            {
                                break;
                            }
                        }
                    }
                    else codeValues.Add(sb.ToString());
                }
                sdr.Close();
            }
            catch (Exception ex)
            {

                lblResult.Text = ex.Message + (ex.Message.Contains("connection") ? "\r\nMake sure the database has been set up properly." : "");
                Common.writeLog(ex.Message, "CheckAllCodes");
            }
        }

        /// <summary>
        /// Builds the type list from the counts: one row per distinct name showing its count and,
        /// for names carried by two or more types, one indented row per type underneath. Rows
        /// follow the key order of codeTypesNum, which getCodeTypeNum fills from the highest count
        /// down.
        /// </summary>
        private void showCodes(Dictionary<int, string> codeTypes, Dictionary<string, int> codeTypesNum)
        {
            // With no types read the list stays empty, so there is nothing to select or merge.
            if (codeTypes != null && codeTypes.Count > 0)
            {
                lstActvCodes.FullRowSelect = true;
                lstActvCodes.View = View.Details;
                string[] tmp; ListViewItem lsvi;
                int tag;
                foreach (string typeName in codeTypesNum.Keys)
                {
                    // The name row's Tag is the first type id carrying that name, so selecting it
                    // shows that one type's values; btnMerge_Click does not use this Tag.
                    tag = getCodeTypeId(codeTypes, typeName);
                    lsvi = new ListViewItem(typeName);
                    lsvi.SubItems.Add(codeTypesNum[typeName].ToString());
                    // Blank UDF columns keep every row at four sub-items, which btnMerge_Click
                    // reads by index.
                    lsvi.SubItems.Add("");
                    lsvi.SubItems.Add("");
                    lsvi.Tag = tag;
                    lstActvCodes.Items.Add(lsvi);
                    // Type rows are added only for duplicated names, so a name with count 1 has
                    // just its name row and cannot be consolidated.
                    if (codeTypesNum[typeName] > 1)
                    {
                        foreach (int typeId in codeTypes.Keys)
                        {
                            // Splitting on the escaped ^^ gives one part for codes and four for
                            // UDFs: label, table name, UDF type name and data type.
                            tmp = Regex.Split(codeTypes[typeId], @"\^\^");
                            if (tmp[0].Equals(typeName))
                            {
                                // The four-space indent marks a type row; btnMerge_Click trims it
                                // to compare the row with its name row.
                                lsvi = new ListViewItem("    " + tmp[0]);
                                lsvi.SubItems.Add("");
                                // UDF rows show udf_type_name and logical_data_type; code rows
                                // leave both blank.
                                if (tmp.Length > 3)
                                {
                                    lsvi.SubItems.Add(tmp[2]);
                                    lsvi.SubItems.Add(tmp[3]);
                                }
                                else
                                {
                                    lsvi.SubItems.Add("");
                                    lsvi.SubItems.Add("");
                                }
                                // A type row's Tag is its own id, which btnMerge_Click collects
                                // into the list of types to merge.
                                lsvi.Tag = typeId;
                                lstActvCodes.Items.Add(lsvi);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts types per name and returns the names ordered by count, highest first. Names are
        /// tallied in a list of "name^^count" strings, then ordered by a selection-style pass.
        /// Example: {10:"Area", 11:"Phase", 12:"Phase"} tallies to ["Area^^1", "Phase^^2"], the
        /// pass swaps them, and the result is Phase→2, Area→1.
        /// </summary>
        private Dictionary<string, int> getCodeTypeNum(Dictionary<int, string> codeTypes)
        {
            Dictionary<string, int> ret = new Dictionary<string, int>();
            List<string> list = new List<string>();
            string maxKey;
            int index;
            foreach (int id in codeTypes.Keys)
            {
                // The key keeps the trailing ^^, e.g. "Phase^^", whether or not the entry had UDF
                // fields after the name.
                maxKey = codeTypes[id].IndexOf("^^") > 0 ? codeTypes[id].Substring(0, codeTypes[id].IndexOf("^^") + 2) : codeTypes[id] + "^^";
                // Matching on the name plus ^^ keeps "Area" from counting toward an entry "Area
                // Code^^1".
                index = list.FindIndex(x => x.StartsWith(maxKey));
                if (index < 0)
                {
                    list.Add(maxKey + "1");
                }
                else
                {
                    maxKey = list[index];
                    // Rebuilds the entry with the count after the last ^^ plus one, e.g.
                    // "Phase^^2" becomes "Phase^^3".
                    list[index] = maxKey.Substring(0, maxKey.IndexOf("^^") + 2) + (Convert.ToInt32(maxKey.Substring(maxKey.LastIndexOf("^^") + 2)) + 1).ToString();
                }
            }
            int num = 0; int currentNum;
            int top;
            for (int i = 0; i < list.Count; i++)
            {
                maxKey = list[i];
                num = Convert.ToInt32(maxKey.Substring(maxKey.IndexOf("^^") + 2));
                top = i; for (int j = i + 1; j < list.Count; j++)
                {
                    maxKey = list[j];
                    currentNum = Convert.ToInt32(maxKey.Substring(maxKey.IndexOf("^^") + 2));
                    // Whenever a later entry has a higher count it is swapped into position i and
                    // num rises, so after the inner loop position i holds the highest remaining
                    // count; equal counts do not swap.
                    if (currentNum > num)
                    {
                        top = j;
                        num = currentNum;

                        list[j] = list[i];
                        list[i] = maxKey;
                    }
                }
                // Adds the name without its count; the tally holds each name once, so Add meets no
                // repeated key.
                ret.Add(list[i].Substring(0, list[i].IndexOf("^^")), num);
            }
            return ret;
        }
        /// <summary>
        /// Returns the id of the first entry in codeTypes whose name equals typeName, matching the
        /// whole text for codes or the part before ^^ for UDFs; 0 when no entry matches.
        /// </summary>
        private int getCodeTypeId(Dictionary<int, string> codeTypes, string typeName)
        {
            int ret = 0;
            foreach (int id in codeTypes.Keys)
            {
                if (codeTypes[id].Equals(typeName) || codeTypes[id].StartsWith(typeName + "^^"))
                {
                    ret = id;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Refills the value list for the focused type row from the codeValues cache, with no
        /// database query.
        /// </summary>
        private void lstActvCodes_SelectedIndexChanged(object sender, EventArgs e)
        {

            lstValues.Items.Clear();
            lstValues.View = View.Details;

            // FocusedItem is used rather than the selection, so the list follows the row with
            // focus; with none focused it stays cleared.
            if (lstActvCodes.FocusedItem != null)
            {
                //load values from corresponding code type
                ListViewItem lsvi; string[] tmp;
                int curCodeId;
                // A row without a Tag falls back to id 0.
                if (lstActvCodes.FocusedItem.Tag != null) curCodeId = (int)lstActvCodes.FocusedItem.Tag;
                else curCodeId = 0;
                foreach (string value in codeValues)
                {
                    // Matching on id plus ^^ keeps type 1 from picking up entries of type 12.
                    if (!value.StartsWith(curCodeId + "^^")) continue;
                    tmp = Regex.Split(value, @"\^\^");
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        // For UDFs the first non-empty of date, text and number is shown, e.g. an
                        // entry with no date and text "North" shows "North".
                        lsvi = new ListViewItem(string.IsNullOrEmpty(tmp[3]) ? (string.IsNullOrEmpty(tmp[4]) ? tmp[5] : tmp[4]) : tmp[3]);
                        lsvi.SubItems.Add("");
                    }
                    else
                    {
                        // Code values show short name and name.
                        lsvi = new ListViewItem(tmp[2]);
                        lsvi.SubItems.Add(tmp[3]);
                    }
                    lstValues.Items.Add(lsvi);
                }
            }
        }

        /// <summary>
        /// Consolidates the types listed under the focused name row. The last type row is the
        /// survivor; each other type's value is compared with the survivor's values by one text,
        /// matches are recorded in removeIdMap and codesRemove, and the list is updated once the
        /// database work returns.
        /// </summary>
        private void btnMerge_Click(object sender, EventArgs e)
        {
            ListViewItem lsvi = null;
            ListViewItem topcode = null;
            ListViewItem parent = null;
            string typeName, flag, tmpcodes;
            StringBuilder codes;
            string[] arr;
            Dictionary<string, string> codesOld = new Dictionary<string, string>();
            Dictionary<string, string> codesNew = new Dictionary<string, string>();
            List<string> codesRemove = new List<string>();
            Dictionary<string, string> removeIdMap = new Dictionary<string, string>();
            int firstindex = 0;
            // Only a name row carries a count, and it must be 2 or more; type rows have an empty
            // count and are refused as well.
            if (lstActvCodes.FocusedItem == null || string.IsNullOrEmpty(lstActvCodes.FocusedItem.SubItems[1].Text) || Convert.ToInt32(lstActvCodes.FocusedItem.SubItems[1].Text) < 2)
            {
                MessageBox.Show("Please select a duplciated code to consolidate!");
                return;
            }
            // Answering No leaves the database untouched.
            if (MessageBox.Show("Are you sure to continue?", "Please Confirm", MessageBoxButtons.YesNo) == DialogResult.No)
                return;
            // The id list starts and ends with commas, e.g. ",10,12,13,", so an id can be found or
            // removed as ",id," without matching part of another id.
            codes = new StringBuilder(",");
            // flag starts as FT_TEXT and is overwritten by each type row's data type column,
            // ending with the survivor's; for codes it ends empty, but it is only read for UDFs.
            lsvi = lstActvCodes.FocusedItem; parent = lsvi; typeName = lsvi.Text.Trim(); flag = "FT_TEXT";
            // Walks down from the name row while the next row's trimmed text is the same name; the
            // next name row, or the end of the list, stops the walk.
            while (lsvi.Index < lstActvCodes.Items.Count - 1 && (lsvi = lstActvCodes.Items[lsvi.Index + 1]) != null)
            {
                if (!typeName.Equals(lsvi.Text.Trim())) break;
                flag = lsvi.SubItems[3].Text;
                codes.Append(lsvi.Tag).Append(",");
                // The last type row walked becomes the survivor.
                topcode = lsvi;
            }
            Console.WriteLine("Top code: " + topcode.Tag + ", code: " + topcode.SubItems[0].Text.Trim() + ", udf field: " + topcode.SubItems[2].Text);
            Console.WriteLine("Code list: " + codes.ToString());
            // Removes the survivor from the list, e.g. ",10,12,13," with survivor 13 becomes
            // ",10,12,".
            codes.Replace("," + topcode.Tag + ",", ",");
            Console.WriteLine("Codes to be remove: " + codes.ToString().Substring(1, codes.Length - 2));
            // tmpcodes holds the ids of the types being dropped, still wrapped in commas.
            tmpcodes = codes.ToString();
            // Sorts the cached values into those of the survivor (codesNew) and those of the types
            // being dropped (codesOld). Both map value id to the text that decides whether two
            // values are the same. A UDF record holding values of two dropped types is kept once,
            // with the first one found.
            foreach (string codevalue in codeValues)
            {
                arr = Regex.Split(codevalue, @"\^\^");
                if (cboCodes.Text.EndsWith("UDFs"))
                {
                    // The compared text follows the survivor's data type: FT_TEXT compares
                    // udf_text, a type containing DATE compares udf_date, and any other type
                    // compares udf_number.
                    if (flag.Equals("FT_TEXT")) typeName = arr[4];
                    else if (flag.Contains("DATE")) typeName = arr[3];
                    else typeName = arr[5];
                    // UDF maps are keyed by fk_id, so a value is identified by the record it
                    // belongs to.
                    if (arr[0].Equals(topcode.Tag.ToString())) codesNew.Add(arr[1], typeName);
                    else if (tmpcodes.Contains("," + arr[0] + ",") && !codesOld.ContainsKey(arr[1])) codesOld.Add(arr[1], typeName);
                }
                else
                {
                    // Code maps are keyed by value id and compare short names, e.g. dropped value
                    // 401 "A" pairs with survivor value 501 "A".
                    if (arr[0].Equals(topcode.Tag.ToString())) codesNew.Add(arr[1], arr[2]);
                    else if (tmpcodes.Contains("," + arr[0] + ",")) codesOld.Add(arr[1], arr[2]);
                }
            }
            // Example for codes: survivor 13 has {501:"A", 502:"B"} and dropped type 10 has
            // {401:"A", 402:"C"}. 401 matches 501 and is recorded for removal; 402 finds no match
            // and joins codesNew, so a later dropped value "C" would pair with 402.
            foreach (string id in codesOld.Keys)
            {
                tmpcodes = "";
                foreach (string newid in codesNew.Keys)
                {
                    // The first survivor value with equal text wins; the comparison is exact and
                    // case-sensitive.
                    if (codesNew[newid].Equals(codesOld[id]))
                    {
                        tmpcodes = newid;
                        break;
                    }
                }
                if (tmpcodes.Length > 0)
                {
                    // removeIdMap and codesRemove gain the same id together, so codesRemove lists
                    // exactly the keys of removeIdMap.
                    removeIdMap.Add(id, tmpcodes);
                    codesRemove.Add(id);
                }
                // A code value that moves in counts as a survivor value for the next dropped type.
                else if (!cboCodes.Text.EndsWith("UDFs")) codesNew.Add(id, codesOld[id]);
            }
            string rid;
            // Picks the consolidate method with the same test as cboCodes_SelectedIndexChanged:
            // "Oracle" exactly, "sqlite" in any case, anything else SQL Server.
            if (settings.getSetting("database_type").Equals("Oracle")) rid = consolidateOracleCodes((int)topcode.Tag, codes.ToString(), codesOld, codesRemove, removeIdMap);
            else if (settings.getSetting("database_type").ToLower().Equals("sqlite")) rid = consolidateSQLiteCodes((int)topcode.Tag, codes.ToString(), codesOld, codesRemove, removeIdMap);
            else rid = consolidateCodes((int)topcode.Tag, codes.ToString(), codesOld, codesRemove, removeIdMap);

            // On an empty result the name row's count becomes 1 and its type rows are removed;
            // codeTypes and codeValues keep the dropped types until cboCodes changes and reloads
            // them.
            if (string.IsNullOrEmpty(rid))
            {
                parent.SubItems[1].Text = "1";
                // Type rows sit directly under the name row, so they are removed one by one from
                // the same index until a row with another name, or the end of the list, is
                // reached.
                firstindex = parent.Index + 1;
                lsvi = lstActvCodes.Items[firstindex];
                typeName = lsvi.Text.Trim();
                while (lsvi != null)
                {
                    if (!typeName.Equals(lsvi.Text.Trim())) break;
                    lstActvCodes.Items.RemoveAt(firstindex);
                    if (firstindex < lstActvCodes.Items.Count)
                        lsvi = lstActvCodes.Items[firstindex];
                    else
                        lsvi = null;
                }
            }
        }

        /// <summary>
        /// Merges the dropped code or UDF types into typeId on SQL Server. codesOld holds the values
        /// of the types being dropped. Values
        /// not in codesRemove move under typeId as they are. Values in codesRemove have their
        /// assignments repointed through removeIdMap, and then the value rows go. Last, the
        /// assignments still tied to the dropped type ids are deleted with those types, or for UDFs
        /// the values still on the dropped UDF types move to typeId where the record has none, and
        /// the dropped UDF types go.
        /// </summary>
        private string consolidateCodes(int typeId, string typeIdsToGo, Dictionary<string, string> codesOld, List<string> codesRemove, Dictionary<string, string> removeIdMap)
        {
            string ret = "";
            SqlConnection conn = null;
            SqlCommand cmd = null;
            // First collects the dropped values that found no match, e.g. "402,403" (fk ids for
            // UDFs), which move under typeId as they are.
            StringBuilder sb = new StringBuilder();
            string oldId;
            try
            {
                foreach (string id in codesOld.Keys)
                {
                    oldId = id;
                    if (!codesRemove.Contains(oldId)) sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                }
                conn = settings.getConnection(false);
                cmd = new SqlCommand("", conn);
                // A record holding values of two dropped UDF types keeps the first type's only.
                string[] dropIds = typeIdsToGo.Trim(',').Split(',');
                // Pairs are checked in list order: with dropIds ["10","12"], type 12 values on
                // records that also hold a type 10 value are deleted before anything moves.
                for (int i = 1; cboCodes.Text.EndsWith("UDFs") && i < dropIds.Length; i++)
                    for (int j = 0; j < i; j++) SettingsCommand.create(settings, "DELETE FROM UDFVALUE WHERE udf_type_id = @dropId AND fk_id in (SELECT fk_id FROM UDFVALUE WHERE udf_type_id = @keptId)", "@dropId", dropIds[i], "@keptId", dropIds[j]).ExecuteNonQuery();
                // Skipped when every dropped value found a match.
                if (sb.Length > 0)
                {
                    // Failures in this block are only logged, so the steps below still run.
                    try
                    {
                        if (cboCodes.Text.EndsWith("UDFs"))
                        {
                            // For UDFs sb holds fk ids: those records' dropped-type values are
                            // retyped to typeId.
                            cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE fk_id in (" + sb.ToString() + ") AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                            cmd.ExecuteNonQuery();
                        }
                        else if (cboCodes.Text.StartsWith("Project"))
                        {
                            // Moves the unmatched project code values under the survivor type,
                            // keeping their ids, so assignments to them only need retyping.
                            cmd.CommandText = "UPDATE PCATVAL SET proj_catg_type_id = " + typeId + " WHERE proj_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                            // Before assignments to the moved values are retyped, one still on an
                            // old type is deleted if its value now sits under typeId and the same
                            // project already has a typeId assignment or has such an assignment on
                            // a lower type id. Example: project 7 holds moved value 402 on type 10
                            // and moved value 403 on type 12; the type 12 row goes and the type 10
                            // row stays.
                            SettingsCommand.create(settings, "DELETE FROM PROJPCAT WHERE proj_catg_type_id <> @typeId AND proj_catg_id in (SELECT proj_catg_id FROM PCATVAL WHERE proj_catg_type_id = @typeId) AND proj_id in (SELECT t.proj_id FROM PROJPCAT t WHERE t.proj_catg_type_id = @typeId OR (t.proj_catg_type_id < PROJPCAT.proj_catg_type_id AND t.proj_catg_id in (SELECT proj_catg_id FROM PCATVAL WHERE proj_catg_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                            // Retypes the remaining assignments of the moved values to typeId.
                            cmd.CommandText = "UPDATE PROJPCAT SET proj_catg_type_id = " + typeId + " WHERE proj_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                        }
                        else if (cboCodes.Text.StartsWith("Resource"))
                        {
                            // Resource codes follow the project steps with RCATVAL and RSRCRCAT.
                            cmd.CommandText = "UPDATE RCATVAL SET rsrc_catg_type_id = " + typeId + " WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                            SettingsCommand.create(settings, "DELETE FROM RSRCRCAT WHERE rsrc_catg_type_id <> @typeId AND rsrc_catg_id in (SELECT rsrc_catg_id FROM RCATVAL WHERE rsrc_catg_type_id = @typeId) AND rsrc_id in (SELECT t.rsrc_id FROM RSRCRCAT t WHERE t.rsrc_catg_type_id = @typeId OR (t.rsrc_catg_type_id < RSRCRCAT.rsrc_catg_type_id AND t.rsrc_catg_id in (SELECT rsrc_catg_id FROM RCATVAL WHERE rsrc_catg_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE RSRCRCAT SET rsrc_catg_type_id = " + typeId + " WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.writeLog("update " + cboCodes.Text + " or its assignment error " + ex.Message + ", sql:" + cmd.CommandText, "CODEUpdate");
                    }
                }
                // Handles the dropped values that matched a survivor value.
                if (codesRemove.Count > 0)
                {
                    sb = new StringBuilder();
                    // Each id has its own try, so one failure does not stop the rest.
                    foreach (string id in removeIdMap.Keys)
                    {
                        oldId = id;
                        try
                        {
                            if (cboCodes.Text.EndsWith("UDFs"))
                            {
                                // For UDFs the map's target is not used: the record's dropped-type
                                // values move onto typeId just as unmatched ones do.
                                cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE fk_id = " + oldId + " AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                                cmd.ExecuteNonQuery();
                            }
                            else if (cboCodes.Text.StartsWith("Project"))
                            {
                                // Drops the old assignment of a project that already holds a
                                // survivor value, then moves the others onto the matching one.
                                SettingsCommand.create(settings, "DELETE FROM PROJPCAT WHERE proj_catg_id = @oldId AND proj_id in (SELECT proj_id FROM PROJPCAT WHERE proj_catg_type_id = @typeId)", "@oldId", oldId, "@typeId", typeId).ExecuteNonQuery();
                                // Repoints each remaining assignment to the matched survivor value
                                // under typeId, e.g. assignments to 401 become assignments to 501
                                // on type 13.
                                cmd.CommandText = "UPDATE PROJPCAT SET proj_catg_type_id = " + typeId + ", proj_catg_id = " + removeIdMap[oldId] + " WHERE proj_catg_id = " + oldId;
                                cmd.ExecuteNonQuery();
                            }
                            else if (cboCodes.Text.StartsWith("Resource"))
                            {
                                SettingsCommand.create(settings, "DELETE FROM RSRCRCAT WHERE rsrc_catg_id = @oldId AND rsrc_id in (SELECT rsrc_id FROM RSRCRCAT WHERE rsrc_catg_type_id = @typeId)", "@oldId", oldId, "@typeId", typeId).ExecuteNonQuery();
                                cmd.CommandText = "UPDATE RSRCRCAT SET rsrc_catg_type_id = " + typeId + ", rsrc_catg_id = " + removeIdMap[oldId] + " WHERE rsrc_catg_id = " + oldId;
                                cmd.ExecuteNonQuery();
                            }
                            // Only ids whose statements all succeeded are listed for the first
                            // delete below.
                            sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                        }
                        catch (Exception ex)
                        {
                            Common.writeLog("update codes error " + ex.Message + ", the sql is " + cmd.CommandText, "ACTVCODEUpdate");
                            // SQL Server includes "duplicate key" in its unique-key violation
                            // messages; for UDFs the record's dropped-type values are then deleted
                            // rather than moved.
                            if (ex.Message.Contains("duplicate key"))
                            {
                                if (cboCodes.Text.EndsWith("UDFs"))
                                {
                                    cmd.CommandText = "DELETE FROM UDFVALUE WHERE fk_id = " + oldId + " AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // Deletes the value rows whose assignments were repointed; UDF categories skip
                    // both deletes.
                    if (cboCodes.Text.Equals("Project Codes"))
                    {
                        cmd.CommandText = "DELETE FROM PCATVAL WHERE proj_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.Equals("Resource Codes"))
                    {
                        cmd.CommandText = "DELETE FROM RCATVAL WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    sb = new StringBuilder();
                    // Rebuilds the list from every id in codesRemove, including any whose repoint
                    // failed, and deletes those value rows as well.
                    foreach (string id in codesRemove)
                    {
                        oldId = id;
                        sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                    }
                    if (cboCodes.Text.Equals("Project Codes"))
                    {
                        cmd.CommandText = "DELETE FROM PCATVAL WHERE proj_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.Equals("Resource Codes"))
                    {
                        cmd.CommandText = "DELETE FROM RCATVAL WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                // Strips the outer commas, e.g. ",10,12," becomes "10,12"; since at least two
                // types shared the name, one or more ids remain.
                if (typeIdsToGo.StartsWith(",")) typeIdsToGo = typeIdsToGo.Substring(1, typeIdsToGo.Length - 2);
                if (typeIdsToGo.Length > 0)
                {
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        // Moves the remaining values of the dropped UDF types onto typeId for
                        // records that hold no typeId value; values on records that already hold
                        // one are not moved.
                        cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE udf_type_id in (" + typeIdsToGo + ") AND fk_id NOT IN (SELECT fk_id FROM UDFVALUE WHERE udf_type_id = " + typeId + ")";
                        cmd.ExecuteNonQuery();
                        // Then the dropped UDF type definitions are deleted.
                        cmd.CommandText = "DELETE FROM UDFTYPE WHERE udf_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.StartsWith("Project"))
                    {
                        // Assignments still on the dropped project code types are deleted before
                        // the types themselves.
                        cmd.CommandText = "DELETE FROM PROJPCAT WHERE proj_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM PCATTYPE WHERE proj_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.StartsWith("Resource"))
                    {
                        cmd.CommandText = "DELETE FROM RSRCRCAT WHERE rsrc_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM RCATTYPE WHERE rsrc_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                // Reports the survivor by name, the part of its codeTypes text before the first
                // ^^.
                lblResult.Text = "The selected code [" + (codeTypes[typeId].IndexOf("^^") > 0 ? codeTypes[typeId].Substring(0, codeTypes[typeId].IndexOf("^^")) : codeTypes[typeId]) + "] has been merged.";
            }
            catch (Exception ex)
            {
                // A failure outside the inner tries ends the merge where it happened; nothing in
                // this method rolls back earlier statements, and the message goes to lblResult and
                // the log with the last SQL text.
                lblResult.Text = ex.Message;
                Common.writeLog(ex.Message + (cmd != null ? ", sql:" + cmd.CommandText : ""), "consolidate");
            }
            return ret;
        }

        /// <summary>
        /// Runs the same steps as consolidateCodes on an Oracle connection. Apart from the
        /// connection, command and log tags, the only difference is the duplicate check, which
        /// looks for ORA-00001, Oracle's unique-constraint error.
        /// </summary>
        private string consolidateOracleCodes(int typeId, string typeIdsToGo, Dictionary<string, string> codesOld, List<string> codesRemove, Dictionary<string, string> removeIdMap)
        {
            string ret = "";
            OracleConnection conn = null;
            OracleCommand cmd = null;
            StringBuilder sb = new StringBuilder();
            string oldId;
            try
            {
                foreach (string id in codesOld.Keys)
                {
                    oldId = id;
                    if (!codesRemove.Contains(oldId)) sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                }
                conn = settings.getOracleConnection();
                cmd = new OracleCommand("", conn);
                // A record holding values of two dropped UDF types keeps the first type's only.
                string[] dropIds = typeIdsToGo.Trim(',').Split(',');
                // With three dropped ids the pairs (1,0), (2,0) and (2,1) are checked, so a record
                // keeps the value of the earliest listed dropped type it holds.
                for (int i = 1; cboCodes.Text.EndsWith("UDFs") && i < dropIds.Length; i++)
                    for (int j = 0; j < i; j++) SettingsCommand.create(settings, "DELETE FROM UDFVALUE WHERE udf_type_id = @dropId AND fk_id in (SELECT fk_id FROM UDFVALUE WHERE udf_type_id = @keptId)", "@dropId", dropIds[i], "@keptId", dropIds[j]).ExecuteNonQuery();
                if (sb.Length > 0)
                {
                    try
                    {
                        if (cboCodes.Text.EndsWith("UDFs"))
                        {
                            cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE fk_id in (" + sb.ToString() + ") AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                            cmd.ExecuteNonQuery();
                        }
                        else if (cboCodes.Text.StartsWith("Project"))
                        {
                            cmd.CommandText = "UPDATE PCATVAL SET proj_catg_type_id = " + typeId + " WHERE proj_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                            // Same rule as in consolidateCodes: an old-type assignment to a
                            // now-moved value goes where the project already has one under typeId
                            // or on a lower type id.
                            SettingsCommand.create(settings, "DELETE FROM PROJPCAT WHERE proj_catg_type_id <> @typeId AND proj_catg_id in (SELECT proj_catg_id FROM PCATVAL WHERE proj_catg_type_id = @typeId) AND proj_id in (SELECT t.proj_id FROM PROJPCAT t WHERE t.proj_catg_type_id = @typeId OR (t.proj_catg_type_id < PROJPCAT.proj_catg_type_id AND t.proj_catg_id in (SELECT proj_catg_id FROM PCATVAL WHERE proj_catg_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE PROJPCAT SET proj_catg_type_id = " + typeId + " WHERE proj_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                        }
                        else if (cboCodes.Text.StartsWith("Resource"))
                        {
                            cmd.CommandText = "UPDATE RCATVAL SET rsrc_catg_type_id = " + typeId + " WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                            SettingsCommand.create(settings, "DELETE FROM RSRCRCAT WHERE rsrc_catg_type_id <> @typeId AND rsrc_catg_id in (SELECT rsrc_catg_id FROM RCATVAL WHERE rsrc_catg_type_id = @typeId) AND rsrc_id in (SELECT t.rsrc_id FROM RSRCRCAT t WHERE t.rsrc_catg_type_id = @typeId OR (t.rsrc_catg_type_id < RSRCRCAT.rsrc_catg_type_id AND t.rsrc_catg_id in (SELECT rsrc_catg_id FROM RCATVAL WHERE rsrc_catg_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE RSRCRCAT SET rsrc_catg_type_id = " + typeId + " WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.writeLog("update " + cboCodes.Text + " or its assignment error " + ex.Message + ", sql:" + cmd.CommandText, "CODEUpdate");
                    }
                }
                if (codesRemove.Count > 0)
                {
                    sb = new StringBuilder();
                    foreach (string id in removeIdMap.Keys)
                    {
                        oldId = id;
                        try
                        {
                            if (cboCodes.Text.EndsWith("UDFs"))
                            {
                                cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE fk_id = " + oldId + " AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                                cmd.ExecuteNonQuery();
                            }
                            else if (cboCodes.Text.StartsWith("Project"))
                            {
                                SettingsCommand.create(settings, "DELETE FROM PROJPCAT WHERE proj_catg_id = @oldId AND proj_id in (SELECT proj_id FROM PROJPCAT WHERE proj_catg_type_id = @typeId)", "@oldId", oldId, "@typeId", typeId).ExecuteNonQuery();
                                cmd.CommandText = "UPDATE PROJPCAT SET proj_catg_type_id = " + typeId + ", proj_catg_id = " + removeIdMap[oldId] + " WHERE proj_catg_id = " + oldId;
                                cmd.ExecuteNonQuery();
                            }
                            else if (cboCodes.Text.StartsWith("Resource"))
                            {
                                SettingsCommand.create(settings, "DELETE FROM RSRCRCAT WHERE rsrc_catg_id = @oldId AND rsrc_id in (SELECT rsrc_id FROM RSRCRCAT WHERE rsrc_catg_type_id = @typeId)", "@oldId", oldId, "@typeId", typeId).ExecuteNonQuery();
                                cmd.CommandText = "UPDATE RSRCRCAT SET rsrc_catg_type_id = " + typeId + ", rsrc_catg_id = " + removeIdMap[oldId] + " WHERE rsrc_catg_id = " + oldId;
                                cmd.ExecuteNonQuery();
                            }
                            sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                        }
                        catch (Exception ex)
                        {
                            Common.writeLog("update codes error " + ex.Message + ", the sql is " + cmd.CommandText, "ACTVCODEUpdate");
                            // Only UDF categories act on ORA-00001; for codes the error is just
                            // logged and the id stays out of the first delete list.
                            if (ex.Message.Contains("ORA-00001"))
                            {
                                if (cboCodes.Text.EndsWith("UDFs"))
                                {
                                    cmd.CommandText = "DELETE FROM UDFVALUE WHERE fk_id = " + oldId + " AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    if (cboCodes.Text.Equals("Project Codes"))
                    {
                        cmd.CommandText = "DELETE FROM PCATVAL WHERE proj_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.Equals("Resource Codes"))
                    {
                        cmd.CommandText = "DELETE FROM RCATVAL WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    sb = new StringBuilder();
                    foreach (string id in codesRemove)
                    {
                        oldId = id;
                        sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                    }
                    if (cboCodes.Text.Equals("Project Codes"))
                    {
                        cmd.CommandText = "DELETE FROM PCATVAL WHERE proj_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.Equals("Resource Codes"))
                    {
                        cmd.CommandText = "DELETE FROM RCATVAL WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                // Strips the outer commas before the ids go into the final IN lists.
                if (typeIdsToGo.StartsWith(",")) typeIdsToGo = typeIdsToGo.Substring(1, typeIdsToGo.Length - 2);
                if (typeIdsToGo.Length > 0)
                {
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE udf_type_id in (" + typeIdsToGo + ") AND fk_id NOT IN (SELECT fk_id FROM UDFVALUE WHERE udf_type_id = " + typeId + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM UDFTYPE WHERE udf_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.StartsWith("Project"))
                    {
                        cmd.CommandText = "DELETE FROM PROJPCAT WHERE proj_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM PCATTYPE WHERE proj_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.StartsWith("Resource"))
                    {
                        cmd.CommandText = "DELETE FROM RSRCRCAT WHERE rsrc_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM RCATTYPE WHERE rsrc_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                lblResult.Text = "The selected code [" + (codeTypes[typeId].IndexOf("^^") > 0 ? codeTypes[typeId].Substring(0, codeTypes[typeId].IndexOf("^^")) : codeTypes[typeId]) + "] has been merged.";
            }
            catch (Exception ex)
            {
                lblResult.Text = ex.Message;
                Common.writeLog(ex.Message + (cmd != null ? ", sql:" + cmd.CommandText : ""), "consolidate-Oracle");
            }
            return ret;
        }


        /// <summary>
        /// Runs the same steps as consolidateCodes on a SQLite connection, with its own log tags;
        /// the duplicate check looks for "UNIQUE constraint", which SQLite's message for such a
        /// violation contains.
        /// </summary>
        private string consolidateSQLiteCodes(int typeId, string typeIdsToGo, Dictionary<string, string> codesOld, List<string> codesRemove, Dictionary<string, string> removeIdMap)
        {
            string ret = "";
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            StringBuilder sb = new StringBuilder();
            string oldId;
            try
            {
                foreach (string id in codesOld.Keys)
                {
                    oldId = id;
                    if (!codesRemove.Contains(oldId)) sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                }
                conn = settings.getSQLiteConnection();
                cmd = new SQLiteCommand("", conn);
                // A record holding values of two dropped UDF types keeps the first type's only.
                string[] dropIds = typeIdsToGo.Trim(',').Split(',');
                // Pre-pass over the dropped UDF ids in list order, run before any value moves.
                for (int i = 1; cboCodes.Text.EndsWith("UDFs") && i < dropIds.Length; i++)
                    for (int j = 0; j < i; j++) SettingsCommand.create(settings, "DELETE FROM UDFVALUE WHERE udf_type_id = @dropId AND fk_id in (SELECT fk_id FROM UDFVALUE WHERE udf_type_id = @keptId)", "@dropId", dropIds[i], "@keptId", dropIds[j]).ExecuteNonQuery();
                if (sb.Length > 0)
                {
                    try
                    {
                        if (cboCodes.Text.EndsWith("UDFs"))
                        {
                            cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE fk_id in (" + sb.ToString() + ") AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                            cmd.ExecuteNonQuery();
                        }
                        else if (cboCodes.Text.StartsWith("Project"))
                        {
                            cmd.CommandText = "UPDATE PCATVAL SET proj_catg_type_id = " + typeId + " WHERE proj_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                            // Same project-assignment rule as in consolidateCodes, applied before
                            // the retype that follows.
                            SettingsCommand.create(settings, "DELETE FROM PROJPCAT WHERE proj_catg_type_id <> @typeId AND proj_catg_id in (SELECT proj_catg_id FROM PCATVAL WHERE proj_catg_type_id = @typeId) AND proj_id in (SELECT t.proj_id FROM PROJPCAT t WHERE t.proj_catg_type_id = @typeId OR (t.proj_catg_type_id < PROJPCAT.proj_catg_type_id AND t.proj_catg_id in (SELECT proj_catg_id FROM PCATVAL WHERE proj_catg_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE PROJPCAT SET proj_catg_type_id = " + typeId + " WHERE proj_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                        }
                        else if (cboCodes.Text.StartsWith("Resource"))
                        {
                            cmd.CommandText = "UPDATE RCATVAL SET rsrc_catg_type_id = " + typeId + " WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                            SettingsCommand.create(settings, "DELETE FROM RSRCRCAT WHERE rsrc_catg_type_id <> @typeId AND rsrc_catg_id in (SELECT rsrc_catg_id FROM RCATVAL WHERE rsrc_catg_type_id = @typeId) AND rsrc_id in (SELECT t.rsrc_id FROM RSRCRCAT t WHERE t.rsrc_catg_type_id = @typeId OR (t.rsrc_catg_type_id < RSRCRCAT.rsrc_catg_type_id AND t.rsrc_catg_id in (SELECT rsrc_catg_id FROM RCATVAL WHERE rsrc_catg_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE RSRCRCAT SET rsrc_catg_type_id = " + typeId + " WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Common.writeLog("update " + cboCodes.Text + " or its assignment error " + ex.Message + ", sql:" + cmd.CommandText, "CODEUpdate - SQLite");
                    }
                }
                if (codesRemove.Count > 0)
                {
                    sb = new StringBuilder();
                    foreach (string id in removeIdMap.Keys)
                    {
                        oldId = id;
                        try
                        {
                            if (cboCodes.Text.EndsWith("UDFs"))
                            {
                                cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE fk_id = " + oldId + " AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                                cmd.ExecuteNonQuery();
                            }
                            else if (cboCodes.Text.StartsWith("Project"))
                            {
                                SettingsCommand.create(settings, "DELETE FROM PROJPCAT WHERE proj_catg_id = @oldId AND proj_id in (SELECT proj_id FROM PROJPCAT WHERE proj_catg_type_id = @typeId)", "@oldId", oldId, "@typeId", typeId).ExecuteNonQuery();
                                cmd.CommandText = "UPDATE PROJPCAT SET proj_catg_type_id = " + typeId + ", proj_catg_id = " + removeIdMap[oldId] + " WHERE proj_catg_id = " + oldId;
                                cmd.ExecuteNonQuery();
                            }
                            else if (cboCodes.Text.StartsWith("Resource"))
                            {
                                SettingsCommand.create(settings, "DELETE FROM RSRCRCAT WHERE rsrc_catg_id = @oldId AND rsrc_id in (SELECT rsrc_id FROM RSRCRCAT WHERE rsrc_catg_type_id = @typeId)", "@oldId", oldId, "@typeId", typeId).ExecuteNonQuery();
                                cmd.CommandText = "UPDATE RSRCRCAT SET rsrc_catg_type_id = " + typeId + ", rsrc_catg_id = " + removeIdMap[oldId] + " WHERE rsrc_catg_id = " + oldId;
                                cmd.ExecuteNonQuery();
                            }
                            sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                        }
                        catch (Exception ex)
                        {
                            Common.writeLog("update codes error " + ex.Message + ", the sql is " + cmd.CommandText, "ACTVCODEUpdate - SQLite");
                            // Only UDF categories act on a unique-constraint failure; for codes
                            // the error is just logged.
                            if (ex.Message.Contains("UNIQUE constraint"))
                            {
                                if (cboCodes.Text.EndsWith("UDFs"))
                                {
                                    cmd.CommandText = "DELETE FROM UDFVALUE WHERE fk_id = " + oldId + " AND udf_type_id in (" + typeIdsToGo.Trim(',') + ")";
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    if (cboCodes.Text.Equals("Project Codes"))
                    {
                        cmd.CommandText = "DELETE FROM PCATVAL WHERE proj_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.Equals("Resource Codes"))
                    {
                        cmd.CommandText = "DELETE FROM RCATVAL WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    sb = new StringBuilder();
                    foreach (string id in codesRemove)
                    {
                        oldId = id;
                        sb.Append(sb.Length > 0 ? "," : "").Append(oldId);
                    }
                    if (cboCodes.Text.Equals("Project Codes"))
                    {
                        cmd.CommandText = "DELETE FROM PCATVAL WHERE proj_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.Equals("Resource Codes"))
                    {
                        cmd.CommandText = "DELETE FROM RCATVAL WHERE rsrc_catg_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                if (typeIdsToGo.StartsWith(",")) typeIdsToGo = typeIdsToGo.Substring(1, typeIdsToGo.Length - 2);
                if (typeIdsToGo.Length > 0)
                {
                    if (cboCodes.Text.EndsWith("UDFs"))
                    {
                        // Moves the remaining dropped-type values onto typeId for records without
                        // one, then deletes the dropped UDF types.
                        cmd.CommandText = "UPDATE UDFVALUE SET udf_type_id = " + typeId + " WHERE udf_type_id in (" + typeIdsToGo + ") AND fk_id NOT IN (SELECT fk_id FROM UDFVALUE WHERE udf_type_id = " + typeId + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM UDFTYPE WHERE udf_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.StartsWith("Project"))
                    {
                        cmd.CommandText = "DELETE FROM PROJPCAT WHERE proj_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM PCATTYPE WHERE proj_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else if (cboCodes.Text.StartsWith("Resource"))
                    {
                        cmd.CommandText = "DELETE FROM RSRCRCAT WHERE rsrc_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM RCATTYPE WHERE rsrc_catg_type_id in (" + typeIdsToGo + ")";
                        cmd.ExecuteNonQuery();
                    }
                }
                lblResult.Text = "The selected code [" + (codeTypes[typeId].IndexOf("^^") > 0 ? codeTypes[typeId].Substring(0, codeTypes[typeId].IndexOf("^^")) : codeTypes[typeId]) + "] has been merged.";
            }
            catch (Exception ex)
            {
                lblResult.Text = ex.Message;
                Common.writeLog(ex.Message + (cmd != null ? ", sql:" + cmd.CommandText : ""), "consolidate - SQLite");
            }
            return ret;
        }

        /// <summary>
        /// Asks before closing; on Yes it disposes the SqlConnection returned by
        /// settings.getConnection(false), when there is one, and then disposes the form, which
        /// closes it.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure to close?", "Please Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SqlConnection conn = settings.getConnection(false);
                if (conn != null)
                    conn.Dispose();
                Dispose();
            }
        }

        /// <summary>
        /// Keeps the buttons at the right edge and fits both lists beside them. Example at Width
        /// 1000 with the 113-pixel designer button: buttons at 1000 − 113 − 20 = 867, the value
        /// list widens to 320 and starts at 867 − 320 − 10 = 537, and the type list gets 537 − 15 =
        /// 522 pixels.
        /// </summary>
        private void FrmCheckAllCodes_Resize(object sender, EventArgs e)
        {
            btnMerge.Left = Width - btnMerge.Width - 20;
            btnExit.Left = btnMerge.Left;
            // lblResult stays 85 pixels above the bottom edge; both lists end 20 pixels above it.
            lblResult.Top = Height - 85;
            // At 880 or narrower the width is left as it is, so the list keeps whatever width it
            // last had.
            if (Width > 880) lstValues.Width = 320;
            lstValues.Left = btnExit.Left - lstValues.Width - 10;
            lstValues.Height = lblResult.Top - lstValues.Top - 20;
            label2.Left = lstValues.Left + 10;
            lstActvCodes.Height = lstValues.Height;
            lstActvCodes.Width = lstValues.Left - 15;
        }

        /// <summary>
        /// Reloads everything for the new category: both caches and both lists are cleared first,
        /// since the loaders only add, then data is read from the database named by database_type
        /// ("Oracle" exactly, "sqlite" in any case, otherwise SQL Server).
        /// </summary>
        private void cboCodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            codeTypes.Clear();
            codeValues.Clear();
            lstActvCodes.Items.Clear();
            lstValues.Items.Clear();
            if (settings.getSetting("database_type").Equals("Oracle")) loadFromOracle();
            else if (settings.getSetting("database_type").ToLower().Equals("sqlite")) loadFromSQLite();
            else loadFromSQLServer();
            // The UDF columns are widened for UDF categories and set to width 0 for codes, where
            // they hold only blanks.
            if (cboCodes.Text.EndsWith("UDFs"))
            {
                lstActvCodes.Columns[2].Width = 120;
                lstActvCodes.Columns[3].Width = 90;
            }
            else
            {
                lstActvCodes.Columns[2].Width = 0;
                lstActvCodes.Columns[3].Width = 0;
            }
        }
    }
}
