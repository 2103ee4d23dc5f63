/*
 * Lists the activity code types read from ACTVTYPE grouped by name, so that types sharing a name
 * stand out, and merges such a group into one surviving type on request. On load, one of three
 * loaders is chosen by the database_type setting (Oracle, SQLite or SQL Server). It reads the
 * types, the projects they reference and all code values into the form's dictionaries and list,
 * then draws the code-type list, whose row Tags hold type ids. Selecting a row filters the cached
 * values. Consolidate picks a survivor among a group's child rows, pairs values by short name and
 * calls the matching backend method to rewrite ACTVCODE, TASKACTV and ACTVTYPE. The caches are
 * filled only from Load, so after a merge the list is trimmed by hand rather than reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace AlmeVo
{
    /// <summary>
    /// The window puts the code-type list on the left and the values list to its right, with Exit
    /// and Consolidate at the right edge; Resize keeps all of them anchored.
    /// </summary>
    public class FrmCheckCodes : Form
    {
        /// <summary>
        /// Designer controls. Each row of lstActvCodes carries an int activity code type id in Tag,
        /// which the selection and merge handlers read back; lstValues only displays values.
        /// </summary>
        private Label label1;
        private ListView lstActvCodes;
        private Label label2;
        private Label lblResult;
        private ColumnHeader CodeName;
        private ColumnHeader Count;
        private ListView lstValues;
        private ColumnHeader value;
        private ColumnHeader description;
        private ColumnHeader Scope;
        private ColumnHeader EPS_Project;
        private Button btnMerge;
        private Button btnExit;
        /// <summary>
        /// required fields
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Key is actv_code_type_id; value is "name^^scope^^projId". The scope keeps its stored
        /// form, such as "AS_Project", and projId is empty when proj_id is NULL, because DBNull
        /// becomes an empty string on concatenation.
        /// </summary>
        private Dictionary<int, String> codeTypes = new Dictionary<int, string>();
        /// <summary>
        /// Maps each type name to how many ACTVTYPE rows carry it, as built by getCodeTypeNum; a
        /// count above 1 marks a duplicated name.
        /// </summary>
        private Dictionary<String, int> codeTypesNum;
        /// <summary>
        /// Maps proj_id to proj_short_name, only for projects referenced by some type row; it fills
        /// the EPS/Project column of child rows.
        /// </summary>
        private Dictionary<int, String> projects = new Dictionary<int, string>();
        /// <summary>
        /// Holds one entry per ACTVCODE row as "typeId^^codeId^^shortName^^codeName"; the leading
        /// type id lets the filters use StartsWith(typeId + "^^").
        /// </summary>
        private List<String> codeValues = new List<string>();
        /// <summary>
        /// Created on first load; it supplies the database_type setting and the connections used
        /// for both reads and writes.
        /// </summary>
        private Settings_Util settings;
        /// <summary>
        /// constructor method
        /// </summary>
        public FrmCheckCodes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Designer dispose pattern: components are released only when disposing, then Form
        /// releases its controls and handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout and wires the handlers: row selection fills the values list, the
        /// two buttons merge or close, Load reads the data and Resize re-anchors the controls.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            lstActvCodes = new ListView();
            CodeName = new ColumnHeader();
            Count = new ColumnHeader();
            Scope = new ColumnHeader();
            EPS_Project = new ColumnHeader();
            label2 = new Label();
            lblResult = new Label();
            lstValues = new ListView();
            value = new ColumnHeader();
            description = new ColumnHeader();
            btnMerge = new Button();
            btnExit = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = Color.Firebrick;
            label1.Location = new Point(14, 24);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(122, 20);
            label1.TabIndex = 0;
            label1.Text = "Activity Codes";
            // 
            // lstActvCodes
            // 
            lstActvCodes.Columns.AddRange(new ColumnHeader[] {
                CodeName,
                Count,
                Scope,
                EPS_Project});
            lstActvCodes.FullRowSelect = true;
            lstActvCodes.GridLines = true;
            lstActvCodes.Location = new Point(12, 51);
            lstActvCodes.Name = "lstActvCodes";
            lstActvCodes.ShowItemToolTips = true;
            lstActvCodes.Size = new Size(466, 375);
            lstActvCodes.TabIndex = 1;
            lstActvCodes.UseCompatibleStateImageBehavior = false;
            lstActvCodes.View = View.Details;
            lstActvCodes.SelectedIndexChanged += new EventHandler(lstActvCodes_SelectedIndexChanged);
            // 
            // CodeName
            // 
            CodeName.Text = "Code Name";
            CodeName.Width = 180;
            // 
            // Count
            // 
            Count.Text = "Count";
            // 
            // Scope
            // 
            Scope.Text = "Scope";
            Scope.Width = 90;
            // 
            // EPS_Project
            // 
            EPS_Project.Text = "EPS/Project";
            EPS_Project.Width = 120;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label2.ForeColor = Color.Firebrick;
            label2.Location = new Point(522, 24);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(111, 20);
            label2.TabIndex = 2;
            label2.Text = "Code Values";
            // 
            // lblResult
            // 
            lblResult.AutoSize = true;
            lblResult.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            lblResult.ForeColor = Color.Red;
            lblResult.Location = new Point(24, 450);
            lblResult.Margin = new Padding(4, 0, 4, 0);
            lblResult.Name = "lblResult";
            lblResult.Size = new Size(0, 20);
            lblResult.TabIndex = 3;
            // 
            // lstValues
            // 
            lstValues.Columns.AddRange(new ColumnHeader[] {
                value,
                description});
            lstValues.FullRowSelect = true;
            lstValues.GridLines = true;
            lstValues.Location = new Point(485, 51);
            lstValues.Name = "lstValues";
            lstValues.ShowItemToolTips = true;
            lstValues.Size = new Size(244, 375);
            lstValues.TabIndex = 4;
            lstValues.UseCompatibleStateImageBehavior = false;
            lstValues.View = View.Details;
            // 
            // value
            // 
            value.Text = "Value";
            value.Width = 70;
            // 
            // description
            // 
            description.Text = "Description";
            description.Width = 170;
            // 
            // btnMerge
            // 
            btnMerge.BackColor = Color.PapayaWhip;
            btnMerge.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnMerge.ForeColor = Color.DarkRed;
            btnMerge.Location = new Point(745, 91);
            btnMerge.Name = "btnMerge";
            btnMerge.Size = new Size(113, 29);
            btnMerge.TabIndex = 5;
            btnMerge.Text = "Consolidate";
            btnMerge.UseVisualStyleBackColor = false;
            btnMerge.Click += new EventHandler(btnMerge_Click);
            // 
            // btnExit
            // 
            btnExit.BackColor = Color.PapayaWhip;
            btnExit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExit.ForeColor = Color.DarkRed;
            btnExit.Location = new Point(745, 51);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(113, 29);
            btnExit.TabIndex = 6;
            btnExit.Text = "Exit";
            btnExit.UseVisualStyleBackColor = false;
            btnExit.Click += new EventHandler(btnExit_Click);
            // 
            // FrmCheckCodes
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(868, 494);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnMerge);
            this.Controls.Add(lstValues);
            this.Controls.Add(lblResult);
            this.Controls.Add(label2);
            this.Controls.Add(lstActvCodes);
            this.Controls.Add(label1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(4, 5, 4, 5);
            this.Name = "FrmCheckCodes";
            this.Text = "Check and Consolidate Codes";
            this.Load += new EventHandler(FrmCheckCodes_Load);
            this.Resize += new EventHandler(FrmCheckCodes_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs when the form is first shown and fills every cache and the code-type list, so the
        /// form shows the database as it was on opening.
        /// </summary>
        private void FrmCheckCodes_Load(object sender, EventArgs e)
        {
            // Settings are created lazily here because the constructor only builds controls.
            if (settings == null) settings = new Settings_Util();
            // "Oracle" must match exactly, while sqlite is compared case-insensitively. Any other
            // value, including "oracle" in lower case, falls through to SQL Server.
            if (settings.getSetting("database_type").Equals("Oracle")) loadFromOracle();
            else if (settings.getSetting("database_type").ToLower().Equals("sqlite")) loadFromSQLite();
            else loadFromSQLServer();
        }

        /// <summary>
        /// Reads in a fixed order: types, then the names of the projects those types point at, then
        /// the list is drawn, and only then are the code values cached. The SQLite and SQL Server
        /// loaders follow the same steps with their own connection and command types.
        /// </summary>
        private void loadFromOracle()
        {
            OracleConnection connection = null;
            OracleCommand cmd = null;
            String projId;
            // The builder starts with a comma so every id in it is wrapped as ",id,". IndexOf then
            // finds whole ids only: ",5," is not found in ",15,".
            StringBuilder sb = new StringBuilder(",");
            try
            {
                connection = settings.getOracleConnection();
                // The ORDER BY decides the order in which types reach codeTypes and, from there,
                // getCodeTypeNum.
                cmd = new OracleCommand("SELECT actv_code_type_id, actv_code_type, actv_code_type_scope, proj_id FROM ACTVTYPE WHERE 1=1 ORDER BY actv_code_type", connection);
                OracleDataReader dataReader = cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    //ID + type name + scope + project dbid
                    codeTypes.Add(dataReader.GetInt32(0), dataReader.GetString(1) + "^^" + dataReader.GetString(2) + "^^" + dataReader.GetValue(3));
                    if (dataReader.GetValue(3) != DBNull.Value)
                    {
                        projId = "," + dataReader.GetValue(3) + ",";
                        // Each distinct project id is appended once; ids 7, 9, 7 leave the builder
                        // as ",7,9,".
                        if (sb.ToString().IndexOf(projId) < 0) sb.Append(dataReader.GetValue(3)).Append(",");
                    }
                }
                dataReader.Close();
                // A length above 2 means at least one id was added, the shortest result being
                // ",7,". Otherwise the project query is skipped, so the IN list is never empty.
                // Trimming both outer commas turns ",7,9," into "7,9".
                if (sb.Length > 2)
                {
                    sb.Remove(sb.Length - 1, 1);
                    sb.Remove(0, 1);
                    cmd.CommandText = "SELECT proj_id, proj_short_name FROM project WHERE proj_id in(" + sb.ToString() + ") ";
                    dataReader = cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        projects.Add(dataReader.GetInt32(0), dataReader.GetString(1));
                    }
                    dataReader.Close();
                }
                // Counting and drawing happen before the values are read, so a failing ACTVCODE
                // query still leaves the type list on screen, but with no values to show or merge.
                codeTypesNum = getCodeTypeNum(codeTypes);
                showActvCodes(codeTypes, codeTypesNum, projects);

                // Every ACTVCODE row is cached, whatever its type.
                cmd.CommandText = "SELECT actv_code_id, actv_code_type_id, short_name, actv_code_name FROM ACTVCODE WHERE 1=1 ";

                dataReader = cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    // The columns are reordered so that the type id leads: type id, code id, short
                    // name, name. codeValues is appended to without being cleared, and Load is its
                    // only caller.
                    codeValues.Add(dataReader.GetInt32(1) + "^^" + dataReader.GetInt32(0) + "^^" + dataReader.GetString(2) + "^^" + dataReader.GetValue(3));
                }
                dataReader.Close();
            }
            catch (Exception exc)
            {
                // Any failure is shown in lblResult, with a setup hint on a new line when the
                // message mentions a connection. Whatever was loaded before the failure stays in
                // the caches.
                lblResult.Text = exc.Message + (exc.Message.Contains("connection") ? "\r\nMake sure the database has been set up properly." : "");
                Shares.Common.writeLog(exc.Message, "CheckCodes");
            }
        }
            /// <summary>
            /// Same sequence as loadFromOracle, using the SQLite connection from settings.
            /// </summary>
            private void loadFromSQLite()
        {
            SQLiteConnection connection = null;
            SQLiteCommand cmd = null;
            String projId;
            StringBuilder sb = new StringBuilder(",");
            try
            {
                connection = settings.getSQLiteConnection();
                cmd = new SQLiteCommand("SELECT actv_code_type_id, actv_code_type, actv_code_type_scope, proj_id FROM ACTVTYPE WHERE 1=1 ORDER BY actv_code_type", connection);
                SQLiteDataReader dataReader = cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    //ID + type name + scope + project dbid
                    codeTypes.Add(dataReader.GetInt32(0), dataReader.GetString(1) + "^^" + dataReader.GetString(2) + "^^" + dataReader.GetValue(3));
                    if (dataReader.GetValue(3) != DBNull.Value)
                    {
                        projId = "," + dataReader.GetValue(3) + ",";
                        if (sb.ToString().IndexOf(projId) < 0) sb.Append(dataReader.GetValue(3)).Append(",");
                    }
                }
                dataReader.Close();
                // As in the Oracle loader, the project query runs only when at least one type row
                // had a proj_id.
                if (sb.Length > 2)
                {
                    sb.Remove(sb.Length - 1, 1);
                    sb.Remove(0, 1);
                    cmd.CommandText = "SELECT proj_id, proj_short_name FROM project WHERE proj_id in(" + sb.ToString() + ") ";
                    dataReader = cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        projects.Add(dataReader.GetInt32(0), dataReader.GetString(1));
                    }
                    dataReader.Close();
                }
                // As in the Oracle loader, the list is drawn before the ACTVCODE values are
                // cached.
                codeTypesNum = getCodeTypeNum(codeTypes);
                showActvCodes(codeTypes, codeTypesNum, projects);

                cmd.CommandText = "SELECT actv_code_id, actv_code_type_id, short_name, actv_code_name FROM ACTVCODE WHERE 1=1 ";

                dataReader = cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    codeValues.Add(dataReader.GetInt32(1) + "^^" + dataReader.GetInt32(0) + "^^" + dataReader.GetString(2) + "^^" + dataReader.GetValue(3));
                }
                dataReader.Close();
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message + (exc.Message.Contains("connection") ? "\r\nMake sure the database has been set up properly." : "");
                Shares.Common.writeLog(exc.Message, "CheckCodes");
            }
        }
        /// <summary>
        /// Same sequence as loadFromOracle, using settings.getConnection(false) for SQL Server.
        /// </summary>
        private void loadFromSQLServer()
        {
            SqlConnection connection = null;
            SqlCommand cmd = null;
            String projId;
            StringBuilder sb = new StringBuilder(",");
            try
            {
                connection = settings.getConnection(false);
                cmd = new SqlCommand("SELECT actv_code_type_id, actv_code_type, actv_code_type_scope, proj_id FROM ACTVTYPE WHERE 1=1 ORDER BY actv_code_type", connection);

                SqlDataReader dataReader = cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    //ID + type name + scope + project dbid
                    codeTypes.Add(dataReader.GetInt32(0), dataReader.GetString(1) + "^^" + dataReader.GetString(2) + "^^" + dataReader.GetValue(3));
                    if (dataReader.GetValue(3) != DBNull.Value)
                    {
                        projId = "," + dataReader.GetValue(3) + ",";
                        if (sb.ToString().IndexOf(projId) < 0) sb.Append(dataReader.GetValue(3)).Append(",");
                    }
                }
                dataReader.Close();
                // The same comma-wrapped id list as the other loaders, trimmed to "7,9" before it
                // goes into the IN clause.
                if (sb.Length > 2)
                {
                    sb.Remove(sb.Length - 1, 1);
                    sb.Remove(0, 1);
                    cmd.CommandText = "SELECT proj_id, proj_short_name FROM project WHERE proj_id in(" + sb.ToString() + ") ";
                    dataReader = cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        projects.Add(dataReader.GetInt32(0), dataReader.GetString(1));
                    }
                    dataReader.Close();
                }
                codeTypesNum = getCodeTypeNum(codeTypes);
                showActvCodes(codeTypes, codeTypesNum, projects);

                cmd.CommandText = "SELECT actv_code_id, actv_code_type_id, short_name, actv_code_name FROM ACTVCODE WHERE 1=1 ";

                dataReader = cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    codeValues.Add(dataReader.GetInt32(1) + "^^" + dataReader.GetInt32(0) + "^^" + dataReader.GetString(2) + "^^" + dataReader.GetValue(3));
                }
                dataReader.Close();
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message + (exc.Message.Contains("connection") ? "\r\nMake sure the database has been set up properly." : "");
                Shares.Common.writeLog(exc.Message, "CheckCodes");
            }
        }

        /// <summary>
        /// Draws one header row per distinct name, in codeTypesNum order, with its count; the
        /// header's Tag is the first type id found with that name. When a name occurs more than
        /// once, indented child rows follow its header, one per type, each with scope, project and
        /// its own type id in Tag. btnMerge_Click relies on this layout: the children sit directly
        /// below their header and trim to the same name.
        /// </summary>
        private void showActvCodes(Dictionary<int, String> codeTypes, Dictionary<String, int> codeTypesNum, Dictionary<int, String> projects)
        {
            // With no types nothing is drawn; codeTypesNum is read only inside this check.
            if(codeTypes != null && codeTypes.Count > 0)
            {
                lstActvCodes.FullRowSelect = true;
                lstActvCodes.View = View.Details;
                String[] values;
                ListViewItem lvi;
                String tempScope;
                int id;
                foreach (String key in codeTypesNum.Keys)
                {
                    // For a name held by several types, this is whichever one enumerating
                    // codeTypes reaches first. Selecting the header therefore shows only that
                    // type's values.
                    id = getActvCodeTypeId(codeTypes, key);
                    lvi = new ListViewItem(key);
                    lvi.SubItems.Add(codeTypesNum[key] + "");
                    lvi.SubItems.Add("");
                    lvi.SubItems.Add("");
                    lvi.Tag = id;
                    lstActvCodes.Items.Add(lvi);

                    if(codeTypesNum[key] > 1)
                    {
                        foreach(int key1 in codeTypes.Keys)
                        {
                            // Splits "name^^scope^^projId" into three parts; an empty projId still
                            // yields an empty third part.
                            values = Regex.Split(codeTypes[key1], "\\^\\^");
                            if(values[0].Equals(key)){
                                // The four leading spaces mark a child row; the handlers compare
                                // names after Trim, so header and child still match.
                                lvi = new ListViewItem("    " + values[0]);
                                lvi.SubItems.Add("");
                                // Drops the three-character prefix of the stored scope:
                                // "AS_Project" becomes "Project", which is the text btnMerge_Click
                                // and the consolidate methods test for.
                                lvi.SubItems.Add(values[1].Substring(3));
                                if (string.IsNullOrEmpty(values[2])) tempScope = "";
                                else
                                {
                                    // A project id missing from projects, because the project
                                    // query returned no row for it, leaves the EPS/Project cell
                                    // empty.
                                    if (projects.ContainsKey(Convert.ToInt32(values[2]))) tempScope = projects[Convert.ToInt32(values[2])];
                                    else tempScope = "";
                                }
                                lvi.SubItems.Add(tempScope);
                                lvi.Tag = key1;
                                lstActvCodes.Items.Add(lvi);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// get same codes and numbers
        /// </summary>
        /// <param name="codeTypes">key is ID, value is x^^x^^x</param>
        private Dictionary<String, int> getCodeTypeNum(Dictionary<int, String> codeTypes)
        {
            // Works in two passes. First it builds "name^^count" strings, bumping the count each
            // time a type repeats a name; then a selection sort orders them by count, largest
            // first, and copies each name and count into ret. Example: Area(11), Phase(10),
            // Phase(12) give "Area^^1" and "Phase^^2"; the sort swaps them, so ret receives
            // Phase→2 and then Area→1.
            Dictionary<String, int> ret = new Dictionary<String, int>();
            List<String> codeTypeList = new List<String>();
            int index;
            String maxKey;
            foreach(int key in codeTypes.Keys)
            {
                // Keeps the name together with its "^^" delimiter, so StartsWith matches only an
                // entry with exactly this name: "Phase^^" does not match "Phase 2^^1".
                maxKey = codeTypes[key].Substring(0, codeTypes[key].IndexOf("^^") + 2);
                index = codeTypeList.FindIndex(x => x.StartsWith(maxKey));
                if(index < 0)
                {
                    codeTypeList.Add(maxKey + "1");
                }
                else
                {
                    maxKey = codeTypeList[index];
                    // Rebuilds the entry from its name and the old count plus one, so "Phase^^2"
                    // becomes "Phase^^3".
                    codeTypeList[index] = maxKey.Substring(0, maxKey.IndexOf("^^") + 2) + (Convert.ToInt32(maxKey.Substring(maxKey.LastIndexOf("^^") + 2)) + 1);
                }
            }
            
            //sorting
            int currentNum, temp, tempIndex;
            currentNum = temp = 0;
            // At each position i, every later entry with a higher count is swapped into i as soon
            // as it is found, so i ends up holding the largest remaining count. temp tracks that
            // count and is the value stored for the name.
            for (int i = 0; i < codeTypeList.Count; i ++)
            {
                maxKey = codeTypeList[i];
                temp = Convert.ToInt32(maxKey.Substring(maxKey.IndexOf("^^") + 2));
                tempIndex = i;
                for (int j = i + 1; j < codeTypeList.Count; j ++)
                {
                    maxKey = codeTypeList[j];
                    currentNum = Convert.ToInt32(maxKey.Substring(maxKey.IndexOf("^^") + 2));
                    if (currentNum > temp)
                    {
                        tempIndex = j;
                        temp = currentNum;
                        codeTypeList[j] = codeTypeList[i];
                        codeTypeList[i] = maxKey;
                    }
                }
                // Names occur once in codeTypeList, so Add never meets a repeated key here.
                ret.Add(codeTypeList[i].Substring(0, codeTypeList[i].IndexOf("^^")), temp);
            }
            
            return ret;
        }
        private int getActvCodeTypeId(Dictionary<int, String> codeTypes, String typeName)
        {
            // Returns 0 when no type carries the name, and the caller stores that value as the
            // row's Tag.
            int id = 0;
            foreach(int key in codeTypes.Keys)
            {
                // The "^^" suffix prevents a prefix match: the name "Area" does not match an entry
                // beginning "Area 2^^".
                if (codeTypes[key].StartsWith(typeName + "^^"))
                {
                    id = key;
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Refills the values list from the cached codeValues for the focused row's type id;
        /// nothing is read from the database. A header row shows only the values of the type in its
        /// Tag, not those of its whole group.
        /// </summary>
        private void lstActvCodes_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstValues.Items.Clear();
            lstValues.View = View.Details;
            // FocusedItem is null when the list has no focused row, and the values list then stays
            // empty.
            if (lstActvCodes.FocusedItem != null)
            {
                ListViewItem lvi;
                String[] values;
                int key;
                // A missing Tag falls back to 0, which matches entries only if some type has id 0.
                if (lstActvCodes.FocusedItem.Tag != null) key = (int)lstActvCodes.FocusedItem.Tag;
                else key = 0;
                foreach (String s in codeValues)
                {
                    // The prefix "12^^" keeps type 12 from matching entries of type 120, whose
                    // prefix is "120^^".
                    if (!s.StartsWith(key + "^^")) continue;
                    values = Regex.Split(s, "\\^\\^");
                    // The Value column shows the short name (third part) and the Description
                    // column the code name (fourth part).
                    lvi = new ListViewItem(values[2]);
                    lvi.SubItems.Add(values[3]);
                    lstValues.Items.Add(lvi);
                }
            }
        }
        /// <summary>
        /// Merges one duplicated type group. The focused row must be a header with a count of 2 or
        /// more; child rows have an empty count and are refused. After confirmation it picks the
        /// surviving type among the children and splits every other type's values into those
        /// matching a survivor value by short name and those that move over unchanged. It then
        /// calls the backend method and collapses the group in the list.
        /// </summary>
        private void btnMerge_Click(object sender, EventArgs e)
        {
            ListViewItem selectedItem;
            ListViewItem tempItemTop;
            ListViewItem currItem = null;
            String currentName, scope;
            StringBuilder sb;
            String[] codeValue;
            Dictionary<String, String> topCodes = new Dictionary<string, string>();
            Dictionary<String, String> otherCodes = new Dictionary<string, string>();
            List<String> needToRemove = new List<string>();
            Dictionary<String, String> removeIdMap = new Dictionary<String, String>();
            int index = 0;
            // IsNullOrEmpty is tested first, so Convert.ToInt32 never sees a child row's empty
            // count.
            if (lstActvCodes.FocusedItem == null || string.IsNullOrEmpty(lstActvCodes.FocusedItem.SubItems[1].Text) || Convert.ToInt32(lstActvCodes.FocusedItem.SubItems[1].Text) < 2)
            {
                MessageBox.Show("Please select a duplciated code to consolidate!");
            }
            else if (MessageBox.Show("Are you sure to merge the same codes to one? Project level codes will be migrated to EPS or Global level.", "Please Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                sb = new StringBuilder(",");
                tempItemTop = lstActvCodes.FocusedItem;
                selectedItem = tempItemTop;
                currentName = tempItemTop.Text.Trim();
                // This scans the child rows directly under the selected header until the trimmed
                // name changes. Every child id is collected into sb as ",id1,id2,". The survivor
                // is the first Global type; the scan goes on to collect the other children. Otherwise
                // it is an EPS type found after one has already been chosen, or else the first child.
                while (tempItemTop.Index < lstActvCodes.Items.Count - 1 && (tempItemTop = lstActvCodes.Items[tempItemTop.Index + 1]) != null)
                {
                    if (!currentName.Equals(tempItemTop.Text.Trim()))
                    {
                        break;
                    }
                    scope = tempItemTop.SubItems[2].Text;
                    sb.Append(tempItemTop.Tag).Append(",");
                    if (currItem != null && currItem.SubItems[2].Text.Equals("Global")) continue;
                    if (scope.Equals("Global"))
                    {
                        currItem = tempItemTop;
                    }
                    else if (currItem != null && scope.Equals("EPS")) currItem = tempItemTop;
                    else if (currItem == null) currItem = tempItemTop;
                }
                // Console trace of the chosen survivor and the id lists; it has no effect on the
                // merge.
                Console.WriteLine("Top code: " + currItem.Tag + ", code: " + currItem.SubItems[0].Text.Trim() + ", scope: " + currItem.SubItems[2].Text);
                Console.WriteLine("Code list: " + sb.ToString());
                // Takes the survivor out of the id list: ",10,12,15," with survivor 10 becomes
                // ",12,15,", which is passed to the backend as typeIdsToGo.
                sb.Replace("," + currItem.Tag + ",", ",");
                // Substring drops the outer commas only for the printout; sb itself keeps them.
                Console.WriteLine("Codes to be remove: " + sb.ToString().Substring(1, sb.Length - 2));

                // currentName is reused to hold the comma-wrapped id list, so Contains("," + id +
                // ",") matches whole type ids only.
                currentName = sb.ToString();
                foreach (String s in codeValues)
                {
                    codeValue = Regex.Split(s, "\\^\\^");
                    // A value goes to topCodes if it belongs to the survivor, or to otherCodes if
                    // its type is being dropped; both map code id to short name. Values of all
                    // other types are ignored.
                    if (codeValue[0].Equals(currItem.Tag.ToString())) topCodes.Add(codeValue[1], codeValue[2]);
                    else if (currentName.Contains("," + codeValue[0] + ",")) otherCodes.Add(codeValue[1], codeValue[2]);
                }
                // Pairs each dropped value with a survivor value of the same short name, compared
                // case-sensitively. Example: survivor {100:A, 101:B} and dropped {200:A, 201:C,
                // 202:C}: 200 maps to 100, and 201 has no match and is added to topCodes. If 201
                // is reached before 202, 202 then maps to 201.
                foreach (String key in otherCodes.Keys)
                {
                    currentName = "";
                    foreach (String key1 in topCodes.Keys)
                    {
                        if (topCodes[key1].Equals(otherCodes[key]))
                        {
                            currentName = key1;
                            break;
                        }
                    }
                    if (currentName.Length > 0)
                    {
                        // removeIdMap holds dropped id → kept id. needToRemove receives the same
                        // dropped ids and becomes codesRemove in the backend.
                        removeIdMap.Add(key, currentName);
                        needToRemove.Add(key);
                    }
                    // A value that moves in counts as a survivor value for the next dropped type.
                    else topCodes.Add(key, otherCodes[key]);
                }

                // The backend is chosen by the same setting test as loading. The survivor's scope
                // text, already stripped of its prefix, decides whether it is promoted to global.
                if (settings.getSetting("database_type").Equals("Oracle")) currentName = consolidateOracleActvCode((int)currItem.Tag, currItem.SubItems[2].Text, sb.ToString(), otherCodes, needToRemove, removeIdMap);
                else if (settings.getSetting("database_type").ToLower().Equals("sqlite")) currentName = consolidateSQLiteActvCode((int)currItem.Tag, currItem.SubItems[2].Text, sb.ToString(), otherCodes, needToRemove, removeIdMap);
                else currentName = consolidateActvCode((int)currItem.Tag, currItem.SubItems[2].Text, sb.ToString(), otherCodes, needToRemove, removeIdMap);
                // An empty return collapses the group in the list: the header count becomes 1, and
                // every following row whose trimmed name matches is removed, stopping at the next
                // different name or the end of the list. The caches and the header's Tag stay as
                // loaded.
                if (string.IsNullOrEmpty(currentName))
                {
                    selectedItem.SubItems[1].Text = "1";
                    index = selectedItem.Index + 1;
                    // A count of 2 or more means at least two child rows were drawn, so the row
                    // after the header exists.
                    tempItemTop = lstActvCodes.Items[index];
                    currentName = tempItemTop.Text.Trim();
                    while (tempItemTop != null)
                    {
                        if (!currentName.Equals(tempItemTop.Text.Trim()))
                        {
                            break;
                        }
                        // RemoveAt shifts the next row into index, so index stays fixed while the
                        // rows are removed.
                        lstActvCodes.Items.RemoveAt(index);
                        if (index < lstActvCodes.Items.Count) tempItemTop = lstActvCodes.Items[index];
                        else tempItemTop = null;
                    }
                }
            }
        }
        /// <summary>
        /// consolidate data to merge the duplicated actv code types into the selected one
        /// typeIdsToGo: ,id1,id2, - the type ids to be removed
        /// otherCodes: key is code id, value is code short name
        /// TASKACTV.actv_code_type_id, TASKACTV.actv_code_id, ACTVCODE.actv_code_id, ACTVTYPE.actv_code_type_id
        /// 1) update ACTVCODE set actv_code_type_id = typeId where actv_code_id in (keys of otherCodes not in codesRemove)
        /// 2) update TASKACTV set actv_code_type_id = typeId where actv_code_id in (the same keys), once the assignments of activities already holding typeId, or a moved value of a lower type id, are deleted
        /// 3) update TASKACTV set actv_code_type_id = typeId, actv_code_id = removeIdMap[actv_code_id] where actv_code_id = keys in removeIdMap, likewise
        /// 4) delete from actvcode where actv_code_id = keys in removeIdMap
        /// 5) delete from actvcode where actv_code_id in (codesRemove)
        /// 6) delete from ACTVTYPE where actv_code_type_id in (typeIdsToGo)
        /// 7) update ACTVTYPE set actv_code_type_scope = 'AS_Global', proj_id = null where actv_code_type_id = typeId, if scope is Project
        /// </summary>
        /// <param name="typeId">the type id to be merged in</param>
        /// <param name="scope">scope of the typeid, if it's Project then needs to be changed to Global</param>
        /// <param name="typeIdsToGo">the type id list to be removed, separated by ","</param>
        /// <param name="otherCodes">the codes of the types to be removed</param>
        /// <param name="codesRemove">a list of code ids that have been duplicated</param>
        /// <param name="removeIdMap">a map contains: idToRemove, idToLeft</param>
        private String consolidateActvCode(int typeId, String scope, String typeIdsToGo, Dictionary<String, String> otherCodes, List<String> codesRemove, Dictionary<String, String> removeIdMap)
        {
            // Errors are reported through lblResult and the log; errMsg is returned as it was set
            // here.
            String errMsg = "";
            SqlConnection connection = null;
            SqlCommand cmd = null;
            StringBuilder sb = new StringBuilder();
            String item;
            try
            {
                // Collects, as "200,201", the ids of dropped values that had no short-name match;
                // these values are moved to the survivor type instead of being deleted.
                foreach(String s in otherCodes.Keys)
                {
                    item = s;
                    if(!codesRemove.Contains(item)) sb.Append(sb.Length > 0 ? "," : "").Append(item);
                }
                connection = settings.getConnection(false);

                cmd = new SqlCommand("", connection);
                // Skipped when every dropped value matched a survivor value.
                if (sb.Length > 0)
                {
                    // This inner try logs a failure and carries on, so the value mapping and the
                    // type deletion below still run.
                    try
                    {
                        cmd.CommandText = "UPDATE ACTVCODE SET actv_code_type_id = " + typeId + " WHERE actv_code_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                        // Runs after ACTVCODE is updated, so the subqueries already see the moved
                        // values under typeId. It deletes an activity's assignment of a moved
                        // value when that activity also holds a survivor-type assignment, or holds
                        // another moved value whose old type id is lower. Example: an activity
                        // holding moved values from types 12 and 15, and no survivor value, keeps
                        // the one from 12, and the row from 15 is deleted.
                        Shares.SettingsCommand.create(settings, "DELETE FROM TASKACTV WHERE actv_code_type_id <> @typeId AND actv_code_id in (SELECT actv_code_id FROM ACTVCODE WHERE actv_code_type_id = @typeId) AND task_id in (SELECT t.task_id FROM TASKACTV t WHERE t.actv_code_type_id = @typeId OR (t.actv_code_type_id < TASKACTV.actv_code_type_id AND t.actv_code_id in (SELECT actv_code_id FROM ACTVCODE WHERE actv_code_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                        // Retypes the remaining assignments of moved values so that TASKACTV
                        // agrees with ACTVCODE.
                        cmd.CommandText = "UPDATE TASKACTV SET actv_code_type_id = " + typeId + " WHERE actv_code_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        Shares.Common.writeLog("update TASKACTV or ACTVCODE error " + exc.Message + ", sql:" + cmd.CommandText, "ACTVCODEUpdate");
                    }
                }
                // btnMerge_Click fills needToRemove and removeIdMap together, so a non-empty list
                // means there are mappings to apply.
                if (codesRemove.Count > 0)
                {
                    sb = new StringBuilder();
                    foreach(String s in removeIdMap.Keys)
                    {
                        item = s;
                        try
                        {
                            // An assignment is repointed to the matching survivor value. Where the
                            // activity already holds a survivor value, the old assignment is deleted
                            // first, so the update meets no duplicate key.
                            Shares.SettingsCommand.create(settings, "DELETE FROM TASKACTV WHERE actv_code_id = @oldId AND task_id in (SELECT task_id FROM TASKACTV WHERE actv_code_type_id = @typeId)", "@oldId", item, "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE TASKACTV SET actv_code_type_id =" + typeId + ", actv_code_id = " + removeIdMap[item] + " WHERE actv_code_id = " + item;
                            cmd.ExecuteNonQuery();
                            // Only ids whose assignments were repointed without error are
                            // collected, so the delete that follows removes just those values.
                            sb.Append(sb.Length > 0 ? "," : "").Append(item);
                        }catch(Exception exc){
                            Shares.Common.writeLog("update TASKACTV error " + exc.Message + ", sql:" + cmd.CommandText, "ACTVCODEUpdate");
                        }                        
                    }
                    cmd.CommandText = "DELETE FROM ACTVCODE WHERE actv_code_id in (" + sb.ToString() + ")";
                    cmd.ExecuteNonQuery();
                    sb = new StringBuilder();
                    foreach(String s in codesRemove)
                    {
                        item = s;
                        sb.Append(sb.Length > 0 ? "," : "").Append(item);
                    }
                    cmd.CommandText = "DELETE FROM ACTVCODE WHERE actv_code_id in (" + sb.ToString() + ")";
                    cmd.ExecuteNonQuery();
                }
                // Strips the wrapping commas, so ",12,15," becomes "12,15" for the IN list.
                if (typeIdsToGo.StartsWith(",")) typeIdsToGo = typeIdsToGo.Substring(1, typeIdsToGo.Length - 2);
                if (typeIdsToGo.Length > 0)
                {
                    cmd.CommandText = "DELETE FROM ACTVTYPE WHERE actv_code_type_id in (" + typeIdsToGo + ")";
                    cmd.ExecuteNonQuery();
                }
                // scope is the display text without its prefix, so "Project" matches a survivor
                // stored as AS_Project, which is made global with no project. An EPS or Global
                // survivor keeps its scope.
                if (scope.Equals("Project"))
                {
                    cmd.CommandText = "UPDATE ACTVTYPE SET actv_code_type_scope = 'AS_Global', proj_id=null WHERE actv_code_type_id=" + typeId;
                    cmd.ExecuteNonQuery();
                }
                // The name comes from the survivor's cached codeTypes entry, which this method
                // does not change.
                lblResult.Text = "The selected activity code [" + codeTypes[typeId].Substring(0, codeTypes[typeId].IndexOf("^^")) + "] has been merged.";
            }catch (Exception exc){
                // No transaction is opened in this method, so statements that already ran are not
                // undone here; the log records the last SQL text set on cmd.
                lblResult.Text = exc.Message;
                Shares.Common.writeLog(exc.Message + (cmd != null ? ", sql:" + cmd.CommandText : ""), "consolidate");
            }
            return errMsg;
        }
        /// <summary>
        /// Same steps in the same order as consolidateActvCode, run on the Oracle connection; the
        /// parameterised deletes also go through Shares.SettingsCommand.create with settings.
        /// </summary>
        private String consolidateOracleActvCode(int typeId, String scope, String typeIdsToGo, Dictionary<String, String> otherCodes, List<String> codesRemove, Dictionary<String, String> removeIdMap)
        {
            String errMsg = "";
            OracleConnection connection = null;
            OracleCommand cmd = null;
            StringBuilder sb = new StringBuilder();
            String item;
            try
            {
                foreach (String s in otherCodes.Keys)
                {
                    item = s;
                    if (!codesRemove.Contains(item)) sb.Append(sb.Length > 0 ? "," : "").Append(item);
                }
                connection = settings.getOracleConnection();

                cmd = new OracleCommand("", connection);
                if (sb.Length > 0)
                {
                    try
                    {
                        cmd.CommandText = "UPDATE ACTVCODE SET actv_code_type_id = " + typeId + " WHERE actv_code_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                        // As in the SQL Server version, this delete runs between the ACTVCODE
                        // update and the TASKACTV retyping, so the subqueries see the moved values
                        // under typeId.
                        Shares.SettingsCommand.create(settings, "DELETE FROM TASKACTV WHERE actv_code_type_id <> @typeId AND actv_code_id in (SELECT actv_code_id FROM ACTVCODE WHERE actv_code_type_id = @typeId) AND task_id in (SELECT t.task_id FROM TASKACTV t WHERE t.actv_code_type_id = @typeId OR (t.actv_code_type_id < TASKACTV.actv_code_type_id AND t.actv_code_id in (SELECT actv_code_id FROM ACTVCODE WHERE actv_code_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                        cmd.CommandText = "UPDATE TASKACTV SET actv_code_type_id = " + typeId + " WHERE actv_code_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        Shares.Common.writeLog("update TASKACTV or ACTVCODE error " + exc.Message + ", sql:" + cmd.CommandText, "ACTVCODEUpdate");
                    }
                }
                if (codesRemove.Count > 0)
                {
                    sb = new StringBuilder();
                    foreach (String s in removeIdMap.Keys)
                    {
                        item = s;
                        try
                        {
                            // Before repointing, deletes the old assignment for activities that
                            // already hold a survivor-type value.
                            Shares.SettingsCommand.create(settings, "DELETE FROM TASKACTV WHERE actv_code_id = @oldId AND task_id in (SELECT task_id FROM TASKACTV WHERE actv_code_type_id = @typeId)", "@oldId", item, "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE TASKACTV SET actv_code_type_id =" + typeId + ", actv_code_id = " + removeIdMap[item] + " WHERE actv_code_id = " + item;
                            cmd.ExecuteNonQuery();
                            sb.Append(sb.Length > 0 ? "," : "").Append(item);
                        }
                        catch (Exception exc)
                        {
                            Shares.Common.writeLog("update TASKACTV error " + exc.Message + ", sql:" + cmd.CommandText, "ACTVCODEUpdate");
                        }
                    }
                    cmd.CommandText = "DELETE FROM ACTVCODE WHERE actv_code_id in (" + sb.ToString() + ")";
                    cmd.ExecuteNonQuery();
                    sb = new StringBuilder();
                    foreach (String s in codesRemove)
                    {
                        item = s;
                        sb.Append(sb.Length > 0 ? "," : "").Append(item);
                    }
                    cmd.CommandText = "DELETE FROM ACTVCODE WHERE actv_code_id in (" + sb.ToString() + ")";
                    cmd.ExecuteNonQuery();
                }
                // Turns ",12,15," into "12,15"; an empty result skips the ACTVTYPE delete.
                if (typeIdsToGo.StartsWith(",")) typeIdsToGo = typeIdsToGo.Substring(1, typeIdsToGo.Length - 2);
                if (typeIdsToGo.Length > 0)
                {
                    cmd.CommandText = "DELETE FROM ACTVTYPE WHERE actv_code_type_id in (" + typeIdsToGo + ")";
                    cmd.ExecuteNonQuery();
                }
                if (scope.Equals("Project"))
                {
                    cmd.CommandText = "UPDATE ACTVTYPE SET actv_code_type_scope = 'AS_Global', proj_id=null WHERE actv_code_type_id=" + typeId;
                    cmd.ExecuteNonQuery();
                }
                lblResult.Text = "The selected activity code [" + codeTypes[typeId].Substring(0, codeTypes[typeId].IndexOf("^^")) + "] has been merged.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Shares.Common.writeLog(exc.Message + (cmd != null ? ", sql:" + cmd.CommandText : ""), "consolidate");
            }
            return errMsg;
        }
        /// <summary>
        /// Same steps in the same order as consolidateActvCode, run on the SQLite connection from
        /// settings.
        /// </summary>
        private String consolidateSQLiteActvCode(int typeId, String scope, String typeIdsToGo, Dictionary<String, String> otherCodes, List<String> codesRemove, Dictionary<String, String> removeIdMap)
        {
            String errMsg = "";
            SQLiteConnection connection = null;
            SQLiteCommand cmd = null;
            StringBuilder sb = new StringBuilder();
            String item;
            try
            {
                foreach (String s in otherCodes.Keys)
                {
                    item = s;
                    if (!codesRemove.Contains(item)) sb.Append(sb.Length > 0 ? "," : "").Append(item);
                }
                connection = settings.getSQLiteConnection();

                cmd = new SQLiteCommand("", connection);
                if (sb.Length > 0)
                {
                    try
                    {
                        cmd.CommandText = "UPDATE ACTVCODE SET actv_code_type_id = " + typeId + " WHERE actv_code_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                        // Deletes the duplicate assignments before TASKACTV is retyped, with the
                        // same rule and order as the other two backends.
                        Shares.SettingsCommand.create(settings, "DELETE FROM TASKACTV WHERE actv_code_type_id <> @typeId AND actv_code_id in (SELECT actv_code_id FROM ACTVCODE WHERE actv_code_type_id = @typeId) AND task_id in (SELECT t.task_id FROM TASKACTV t WHERE t.actv_code_type_id = @typeId OR (t.actv_code_type_id < TASKACTV.actv_code_type_id AND t.actv_code_id in (SELECT actv_code_id FROM ACTVCODE WHERE actv_code_type_id = @typeId)))", "@typeId", typeId).ExecuteNonQuery();
                        cmd.CommandText = "UPDATE TASKACTV SET actv_code_type_id = " + typeId + " WHERE actv_code_id in (" + sb.ToString() + ")";
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception exc)
                    {
                        Shares.Common.writeLog("update TASKACTV or ACTVCODE error " + exc.Message + ", sql:" + cmd.CommandText, "ACTVCODEUpdate");
                    }
                }
                if (codesRemove.Count > 0)
                {
                    sb = new StringBuilder();
                    foreach (String s in removeIdMap.Keys)
                    {
                        item = s;
                        try
                        {
                            Shares.SettingsCommand.create(settings, "DELETE FROM TASKACTV WHERE actv_code_id = @oldId AND task_id in (SELECT task_id FROM TASKACTV WHERE actv_code_type_id = @typeId)", "@oldId", item, "@typeId", typeId).ExecuteNonQuery();
                            cmd.CommandText = "UPDATE TASKACTV SET actv_code_type_id =" + typeId + ", actv_code_id = " + removeIdMap[item] + " WHERE actv_code_id = " + item;
                            cmd.ExecuteNonQuery();
                            sb.Append(sb.Length > 0 ? "," : "").Append(item);
                        }
                        catch (Exception exc)
                        {
                            Shares.Common.writeLog("update TASKACTV error " + exc.Message + ", sql:" + cmd.CommandText, "ACTVCODEUpdate");
                        }
                    }
                    cmd.CommandText = "DELETE FROM ACTVCODE WHERE actv_code_id in (" + sb.ToString() + ")";
                    cmd.ExecuteNonQuery();
                    sb = new StringBuilder();
                    foreach (String s in codesRemove)
                    {
                        item = s;
                        sb.Append(sb.Length > 0 ? "," : "").Append(item);
                    }
                    cmd.CommandText = "DELETE FROM ACTVCODE WHERE actv_code_id in (" + sb.ToString() + ")";
                    cmd.ExecuteNonQuery();
                }
                // Same comma stripping as the other backends before the ACTVTYPE delete.
                if (typeIdsToGo.StartsWith(",")) typeIdsToGo = typeIdsToGo.Substring(1, typeIdsToGo.Length - 2);
                if (typeIdsToGo.Length > 0)
                {
                    cmd.CommandText = "DELETE FROM ACTVTYPE WHERE actv_code_type_id in (" + typeIdsToGo + ")";
                    cmd.ExecuteNonQuery();
                }
                if (scope.Equals("Project"))
                {
                    cmd.CommandText = "UPDATE ACTVTYPE SET actv_code_type_scope = 'AS_Global', proj_id=null WHERE actv_code_type_id=" + typeId;
                    cmd.ExecuteNonQuery();
                }
                lblResult.Text = "The selected activity code [" + codeTypes[typeId].Substring(0, codeTypes[typeId].IndexOf("^^")) + "] has been merged.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Shares.Common.writeLog(exc.Message + (cmd != null ? ", sql:" + cmd.CommandText : ""), "consolidate");
            }
            return errMsg;
        }

        /// <summary>
        /// After confirmation, disposes the connection that settings.getConnection(false) returns,
        /// then disposes the form, which also closes its window.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure to close?", "Please Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SqlConnection connection = settings.getConnection(false);
                if (connection != null) connection.Dispose();
                base.Dispose();
            }
        }

        /// <summary>
        /// Keeps both buttons 20 px from the right edge and lblResult 85 px above the bottom, then
        /// fits the lists between them. The values list ends 10 px left of the buttons, and the
        /// code-type list fills the width to its left. Example: a form width of 900 and a button
        /// width of 113 give button Left 767, values list width 320 and Left 437, and code-type
        /// list width 422.
        /// </summary>
        private void FrmCheckCodes_Resize(object sender, EventArgs e)
        {
            btnMerge.Left = this.Width - btnMerge.Width - 20;
            btnExit.Left = btnMerge.Left;
            lblResult.Top = this.Height - 85;
            // The values list is set to 320 px only when the form is wider than 880 px; at smaller
            // sizes it keeps whatever width it last had.
            if (this.Width > 880) lstValues.Width = 320;
            lstValues.Left = btnExit.Left - lstValues.Width - 10;
            // Both lists share a height that ends 20 px above lblResult.
            lstValues.Height = lblResult.Top - lstValues.Top - 20;
            label2.Left = lstValues.Left + 10;
            lstActvCodes.Height = lstValues.Height;
            lstActvCodes.Width = lstValues.Left - 15;
        }
    }
}
