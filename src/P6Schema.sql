PRAGMA foreign_keys = OFF;

CREATE TABLE PREFER (
  prefer_id          INT PRIMARY KEY,
  database_version   TEXT
);

CREATE TABLE NEXTKEY (
  key_name           TEXT PRIMARY KEY,
  key_seq_num        INT
);

CREATE TABLE CALENDAR (
  clndr_id           INT PRIMARY KEY,
  default_flag       TEXT,
  clndr_name         TEXT,
  base_clndr_id      INT,
  last_chng_date     DATETIME,
  clndr_type         TEXT,
  day_hr_cnt         REAL,
  week_hr_cnt        REAL,
  month_hr_cnt       REAL,
  year_hr_cnt        REAL,
  clndr_data         BLOB,
  proj_id            INT,
  delete_date        DATETIME
);

CREATE TABLE OBS (
  obs_id             INT PRIMARY KEY,
  parent_obs_id      INT,
  seq_num            INT,
  obs_name           TEXT,
  guid               TEXT,
  obs_descr          TEXT,
  update_date        DATETIME,
  update_user        TEXT,
  create_date        DATETIME,
  create_user        TEXT,
  delete_date        DATETIME
);

CREATE TABLE PROJECT (
  proj_id                    INT PRIMARY KEY,
  proj_short_name            TEXT,
  project_flag               TEXT,
  orig_proj_id               INT,
  fy_start_month_num         INT,
  name_sep_char              TEXT,
  clndr_id                   INT,
  plan_start_date            DATETIME,
  guid                       TEXT,
  task_code_base             INT,
  task_code_step             INT,
  priority_num               INT,
  task_code_prefix           TEXT,
  strgy_priority_num         INT,
  def_duration_type          TEXT,
  def_qty_type               TEXT,
  def_rate_type              TEXT,
  rsrc_self_add_flag         TEXT,
  allow_complete_flag        TEXT,
  rsrc_multi_assign_flag     TEXT,
  checkout_flag              TEXT,
  step_complete_flag         TEXT,
  cost_qty_recalc_flag       TEXT,
  batch_sum_flag             TEXT,
  def_complete_pct_type      TEXT,
  acct_id                    INT,
  base_type_id               INT,
  sum_base_proj_id           INT,
  wbs_max_sum_level          INT,
  critical_drtn_hr_cnt       REAL,
  def_cost_per_qty           REAL,
  last_recalc_date           DATETIME,
  plan_end_date              DATETIME,
  scd_end_date               DATETIME,
  add_date                   DATETIME,
  last_tasksum_date          DATETIME,
  web_local_root_path        TEXT,
  proj_url                   TEXT,
  add_act_remain_flag        TEXT,
  act_this_per_link_flag     TEXT,
  def_task_type              TEXT,
  act_pct_link_flag          TEXT,
  critical_path_type         TEXT,
  task_code_prefix_flag      TEXT,
  def_rollup_dates_flag      TEXT,
  use_project_baseline_flag  TEXT,
  rem_target_link_flag       TEXT,
  reset_planned_flag         TEXT,
  allow_neg_act_flag         TEXT,
  sum_assign_level           TEXT,
  delete_date                DATETIME,
  delete_session_id          INT
);

CREATE TABLE PROJWBS (
  wbs_id                   INT PRIMARY KEY,
  proj_id                  INT,
  obs_id                   INT,
  parent_wbs_id            INT,
  seq_num                  INT,
  status_code              TEXT,
  wbs_short_name           TEXT,
  wbs_name                 TEXT,
  guid                     TEXT,
  proj_node_flag           TEXT,
  est_wt                   REAL,
  ev_user_pct              REAL,
  ev_etc_user_value        REAL,
  ev_compute_type          TEXT,
  ev_etc_compute_type      TEXT,
  sum_data_flag            TEXT,
  phase_id                 INT,
  orig_cost                REAL,
  indep_remain_total_cost  REAL,
  ann_dscnt_rate_pct       REAL,
  dscnt_period_type        TEXT,
  indep_remain_work_qty    REAL,
  anticip_start_date       DATETIME,
  anticip_end_date         DATETIME,
  tmpl_guid                TEXT,
  delete_date              DATETIME,
  delete_session_id        INT
);

CREATE TABLE PHASE (
  phase_id           INT PRIMARY KEY,
  seq_num            INT,
  phase_name         TEXT
);

CREATE TABLE PCATTYPE (
  proj_catg_type_id    INT PRIMARY KEY,
  seq_num              INT,
  proj_catg_short_len  INT,
  proj_catg_type       TEXT,
  delete_date          DATETIME
,
  proj_catg_type_wt REAL,
  max_proj_catg_wt REAL
);

CREATE TABLE PCATVAL (
  proj_catg_id          INT PRIMARY KEY,
  proj_catg_type_id     INT,
  seq_num               INT,
  proj_catg_short_name  TEXT,
  parent_proj_catg_id   INT,
  proj_catg_name        TEXT,
  delete_date           DATETIME,
  delete_session_id     INT
,
  proj_catg_wt REAL
);

CREATE TABLE PROJPCAT (
  proj_id             INT NOT NULL,
  proj_catg_type_id   INT NOT NULL,
  proj_catg_id        INT,
  delete_date         DATETIME,
  delete_session_id   INT,
  PRIMARY KEY (proj_id, proj_catg_type_id)
);

CREATE TABLE RCATTYPE (
  rsrc_catg_type_id    INT PRIMARY KEY,
  seq_num              INT,
  rsrc_catg_short_len  INT,
  rsrc_catg_type       TEXT,
  super_flag           TEXT,
  delete_date          DATETIME
);

CREATE TABLE RCATVAL (
  rsrc_catg_id          INT PRIMARY KEY,
  rsrc_catg_type_id     INT,
  seq_num               INT,
  rsrc_catg_short_name  TEXT,
  parent_rsrc_catg_id   INT,
  rsrc_catg_name        TEXT,
  delete_date           DATETIME
);

CREATE TABLE ACTVTYPE (
  actv_code_type_id     INT PRIMARY KEY,
  actv_code_type        TEXT,
  actv_code_type_scope  TEXT,
  proj_id               INT,
  seq_num               INT,
  delete_date           DATETIME,
  delete_session_id     INT
);

CREATE TABLE ACTVCODE (
  actv_code_id          INT PRIMARY KEY,
  actv_code_type_id     INT,
  parent_actv_code_id   INT,
  seq_num               INT,
  short_name            TEXT,
  actv_code_name        TEXT,
  delete_date           DATETIME,
  delete_session_id     INT
);

CREATE TABLE UDFTYPE (
  udf_type_id                   INT PRIMARY KEY,
  table_name                    TEXT,
  udf_type_name                 TEXT,
  udf_type_label                TEXT,
  logical_data_type             TEXT,
  super_flag                    TEXT,
  formula                       TEXT,
  indicator_expression          TEXT,
  summary_indicator_expression  TEXT,
  delete_date                   DATETIME
,
  udf_code_short_len INT,
  disp_data_flag TEXT,
  disp_indicator_flag TEXT,
  summary_method TEXT
);

CREATE TABLE UDFCODE (
  udf_code_id          INT PRIMARY KEY,
  udf_type_id          INT,
  seq_num              INT,
  short_name           TEXT,
  parent_udf_code_id   INT,
  udf_code_name        TEXT,
  delete_date          DATETIME
);

CREATE TABLE UDFVALUE (
  udf_type_id    INT NOT NULL,
  fk_id          INT NOT NULL,
  proj_id        INT,
  udf_date       DATETIME,
  udf_number     REAL,
  udf_text       TEXT,
  udf_code_id    INT,
  create_date    DATETIME,
  create_user    TEXT,
  delete_date    DATETIME,
  table_name     TEXT,
  PRIMARY KEY (udf_type_id, fk_id)
);

CREATE TABLE COSTTYPE (
  cost_type_id   INT PRIMARY KEY,
  seq_num        INT,
  cost_type      TEXT,
  delete_date    DATETIME
);

CREATE TABLE PROJCOST (
  cost_item_id           INT PRIMARY KEY,
  proj_id                INT,
  task_id                INT,
  auto_compute_act_flag  TEXT,
  cost_load_type         TEXT,
  acct_id                INT,
  cost_type_id           INT,
  target_cost            REAL,
  act_cost               REAL,
  remain_cost            REAL,
  qty_name               TEXT,
  target_qty             REAL,
  cost_per_qty           REAL,
  po_number              TEXT,
  vendor_name            TEXT,
  cost_name              TEXT,
  cost_descr             TEXT,
  delete_date            DATETIME,
  delete_session_id      INT
);

CREATE TABLE UMEASURE (
  unit_id       INT PRIMARY KEY,
  seq_num       INT,
  unit_name     TEXT,
  unit_abbrev   TEXT,
  delete_date   DATETIME
);

CREATE TABLE SHIFT (
  shift_id      INT PRIMARY KEY,
  shift_name    TEXT,
  create_date   DATETIME,
  create_user   TEXT,
  delete_date   DATETIME
);

CREATE TABLE SHIFTPER (
  shift_period_id     INT PRIMARY KEY,
  shift_id            INT,
  shift_start_hr_num  INT,
  create_date         DATETIME,
  create_user         TEXT,
  delete_date         DATETIME
);

CREATE TABLE ROLES (
  role_id                 INT PRIMARY KEY,
  role_short_name         TEXT,
  role_name               TEXT,
  seq_num                 INT,
  parent_role_id          INT,
  def_cost_qty_link_flag  TEXT,
  cost_qty_type           TEXT,
  role_descr              TEXT,
  delete_date             DATETIME
);

CREATE TABLE ROLELIMIT (
  rolelimit_id     INT PRIMARY KEY,
  role_id          INT,
  start_date       DATETIME,
  max_qty_per_hr   REAL,
  update_date      DATETIME,
  update_user      TEXT,
  create_date      DATETIME,
  create_user      TEXT,
  delete_date      DATETIME
);

CREATE TABLE RSRC (
  rsrc_id                 INT PRIMARY KEY,
  parent_rsrc_id          INT,
  clndr_id                INT,
  role_id                 INT,
  rsrc_type               TEXT,
  rsrc_short_name         TEXT,
  rsrc_name               TEXT,
  rsrc_title_name         TEXT,
  shift_id                INT,
  user_id                 INT,
  pobs_id                 INT,
  guid                    TEXT,
  rsrc_seq_num            INT,
  email_addr              TEXT,
  employee_code           TEXT,
  office_phone            TEXT,
  other_phone             TEXT,
  def_qty_per_hr          REAL,
  cost_qty_type           TEXT,
  ot_factor               REAL,
  active_flag             TEXT,
  auto_compute_act_flag   TEXT,
  def_cost_qty_link_flag  TEXT,
  ot_flag                 TEXT,
  curr_id                 INT,
  unit_id                 INT,
  rsrc_notes              TEXT,
  delete_date             DATETIME
,
  timesheet_flag TEXT,
  ts_approve_user_id INT,
  xfer_complete_day_cnt INT,
  xfer_notstart_day_cnt INT
);

CREATE TABLE RSRCRATE (
  rsrc_rate_id     INT PRIMARY KEY,
  rsrc_id          INT,
  start_date       DATETIME,
  shift_period_id  INT,
  max_qty_per_hr   REAL,
  cost_per_qty     REAL,
  cost_per_qty2    REAL,
  delete_date      DATETIME
);

CREATE TABLE RSRCRCAT (
  rsrc_id            INT NOT NULL,
  rsrc_catg_type_id  INT NOT NULL,
  rsrc_catg_id       INT,
  delete_date        DATETIME,
  PRIMARY KEY (rsrc_id, rsrc_catg_type_id)
);

CREATE TABLE RSRCROLE (
  rsrc_id       INT NOT NULL,
  role_id       INT NOT NULL,
  skill_level   INT,
  update_date   DATETIME,
  update_user   TEXT,
  create_date   DATETIME,
  create_user   TEXT,
  delete_date   DATETIME,
  PRIMARY KEY (rsrc_id, role_id)
);

CREATE TABLE RSRCCURV (
  curv_id       INT PRIMARY KEY,
  curv_name     TEXT,
  default_flag  TEXT,
  curv_data     TEXT,
  delete_date   DATETIME
);

CREATE TABLE TASK (
  task_id                 INT PRIMARY KEY,
  proj_id                 INT,
  wbs_id                  INT,
  clndr_id                INT,
  est_wt                  REAL,
  phys_complete_pct       REAL,
  rev_fdbk_flag           TEXT,
  lock_plan_flag          TEXT,
  auto_compute_act_flag   TEXT,
  complete_pct_type       TEXT,
  task_type               TEXT,
  duration_type           TEXT,
  review_type             TEXT,
  status_code             TEXT,
  task_code               TEXT,
  task_name               TEXT,
  rsrc_id                 INT,
  total_float_hr_cnt      REAL,
  free_float_hr_cnt       REAL,
  remain_drtn_hr_cnt      REAL,
  act_work_qty            REAL,
  remain_work_qty         REAL,
  target_work_qty         REAL,
  target_drtn_hr_cnt      REAL,
  target_equip_qty        REAL,
  act_equip_qty           REAL,
  remain_equip_qty        REAL,
  cstr_date               DATETIME,
  act_start_date          DATETIME,
  act_end_date            DATETIME,
  late_start_date         DATETIME,
  late_end_date           DATETIME,
  expect_end_date         DATETIME,
  early_start_date        DATETIME,
  early_end_date          DATETIME,
  restart_date            DATETIME,
  reend_date              DATETIME,
  target_start_date       DATETIME,
  target_end_date         DATETIME,
  rem_late_start_date     DATETIME,
  rem_late_end_date       DATETIME,
  cstr_type               TEXT,
  priority_type           TEXT,
  suspend_date            DATETIME,
  resume_date             DATETIME,
  float_path              INT,
  float_path_order        INT,
  guid                    TEXT,
  tmpl_guid               TEXT,
  driving_path_flag       TEXT,
  act_this_per_work_qty   REAL,
  act_this_per_equip_qty  REAL,
  create_date             DATETIME,
  delete_date             DATETIME,
  delete_session_id       INT
,
  review_end_date DATETIME
);

CREATE TABLE TASKRSRC (
  taskrsrc_id               INT PRIMARY KEY,
  proj_id                   INT,
  task_id                   INT,
  cost_qty_link_flag        TEXT,
  role_id                   INT,
  acct_id                   INT,
  rsrc_id                   INT,
  pobs_id                   INT,
  skill_level               INT,
  remain_qty                REAL,
  target_qty                REAL,
  remain_qty_per_hr         REAL,
  target_lag_drtn_hr_cnt    REAL,
  target_qty_per_hr         REAL,
  act_ot_qty                REAL,
  act_reg_qty               REAL,
  relag_drtn_hr_cnt         REAL,
  ot_factor                 REAL,
  cost_per_qty              REAL,
  target_cost               REAL,
  act_reg_cost              REAL,
  act_ot_cost               REAL,
  remain_cost               REAL,
  act_start_date            DATETIME,
  act_end_date              DATETIME,
  restart_date              DATETIME,
  reend_date                DATETIME,
  target_start_date         DATETIME,
  target_end_date           DATETIME,
  rem_late_start_date       DATETIME,
  rem_late_end_date         DATETIME,
  rollup_dates_flag         TEXT,
  ts_pend_act_end_flag      TEXT,
  guid                      TEXT,
  rate_type                 TEXT,
  act_this_per_cost         REAL,
  act_this_per_qty          REAL,
  curv_id                   INT,
  rsrc_type                 TEXT,
  cost_per_qty_source_type  TEXT,
  delete_date               DATETIME,
  delete_session_id         INT
,
  pend_complete_pct REAL,
  pend_remain_qty REAL
);

CREATE TABLE TASKPRED (
  task_pred_id       INT PRIMARY KEY,
  proj_id            INT,
  task_id            INT,
  pred_task_id       INT,
  pred_proj_id       INT,
  pred_type          TEXT,
  lag_hr_cnt         REAL,
  delete_date        DATETIME,
  delete_session_id  INT
);

CREATE TABLE TASKACTV (
  task_id            INT NOT NULL,
  actv_code_type_id  INT NOT NULL,
  actv_code_id       INT,
  proj_id            INT,
  delete_date        DATETIME,
  delete_session_id  INT,
  PRIMARY KEY (task_id, actv_code_type_id)
);

CREATE TABLE MEMOTYPE (
  memo_type_id   INT PRIMARY KEY,
  seq_num        INT,
  eps_flag       TEXT,
  proj_flag      TEXT,
  wbs_flag       TEXT,
  task_flag      TEXT,
  memo_type      TEXT,
  delete_date    DATETIME
);

CREATE TABLE TASKMEMO (
  memo_id            INT PRIMARY KEY,
  proj_id            INT,
  task_id            INT,
  memo_type_id       INT,
  task_memo          TEXT,
  delete_date        DATETIME,
  delete_session_id  INT
);

CREATE TABLE RSRCHOUR (
  rsrc_hr_id       INT PRIMARY KEY,
  proj_id          INT,
  rsrc_id          INT,
  ts_id            INT,
  task_ts_flag     TEXT,
  taskrsrc_id      INT,
  nonwork_type_id  INT,
  pend_hr_cnt      REAL,
  hr_cnt           REAL,
  pend_ot_hr_cnt   REAL,
  ot_hr_cnt        REAL,
  work_date        DATETIME,
  status_code      TEXT,
  delete_date      DATETIME
);

CREATE TABLE PROFILE (
  prof_id         INT PRIMARY KEY,
  default_flag    TEXT,
  superuser_flag  TEXT,
  scope_type      TEXT,
  prof_name       TEXT,
  delete_date     DATETIME
);

CREATE TABLE USERS (
  user_id                    INT PRIMARY KEY,
  global_flag                TEXT,
  email_type                 TEXT,
  user_name                  TEXT,
  prof_id                    INT,
  all_rsrc_access_flag       TEXT,
  guid                       TEXT,
  email_srv_user_name        TEXT,
  office_phone               TEXT,
  actual_name                TEXT,
  email_send_server          TEXT,
  email_addr                 TEXT,
  email_srv_passwd           TEXT,
  passwd                     TEXT,
  notify_prefs               TEXT,
  failed_login_attempts_cnt  INT,
  delete_date                DATETIME
,
  report_user_flag TEXT
);

CREATE TABLE USERENG (
  user_eng_id     INT PRIMARY KEY,
  user_id         INT,
  db_engine_type  TEXT,
  delete_date     DATETIME

);

CREATE TABLE USERDATA (
  user_data_id  INT PRIMARY KEY,
  user_id       INT,
  topic_name    TEXT,
  user_data     TEXT,
  delete_date   DATETIME
);

CREATE TABLE FILTPROP (
  filter_id     INT PRIMARY KEY,
  table_name    TEXT,
  filter_type   TEXT,
  filter_name   TEXT,
  user_id       INT,
  filter_data   TEXT,
  delete_date   DATETIME
);

CREATE TABLE VIEWPROP (
  view_id       INT PRIMARY KEY,
  view_type     TEXT,
  view_name     TEXT,
  user_id       INT,
  proj_id       INT,
  view_data     TEXT,
  delete_date   DATETIME
);

CREATE TABLE USESSION (
  session_id         INT PRIMARY KEY,
  user_id            INT,
  delete_date        DATETIME,
  delete_session_id  INT
);

CREATE TABLE TASKPROC (delete_date DATETIME, delete_session_id INT);
CREATE TABLE ISSUHIST (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKNOTE (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKRISK (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKDOC  (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKFDBK (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKFIN  (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKSUM  (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKUSER (delete_date DATETIME, delete_session_id INT);
CREATE TABLE TASKWKSP (delete_date DATETIME, delete_session_id INT);

CREATE TABLE OBSPROJ (
  obs_id   INT NOT NULL,
  proj_id  INT,
  wbs_id   INT NOT NULL,
  PRIMARY KEY (obs_id, wbs_id)
);

CREATE TABLE UPKLIST  (session_id INT);
CREATE TABLE PROJSHAR (session_id INT);

CREATE TABLE ACCOUNT (
  acct_id            INT PRIMARY KEY,
  parent_acct_id     INT,
  acct_seq_num       INT,
  acct_short_name    TEXT,
  acct_name          TEXT,
  acct_descr         TEXT,
  delete_date        DATETIME,
  delete_session_id  INT
);

CREATE TABLE BASETYPE (
  base_type_id       INT PRIMARY KEY,
  seq_num            INT,
  base_type          TEXT,
  delete_date        DATETIME,
  delete_session_id  INT
);

CREATE TABLE SETTINGS (
  namespace          TEXT,
  setting_name       TEXT,
  setting_value      TEXT
);
