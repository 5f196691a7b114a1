-- VueWebApi's database: T-SQL as for SQL Server, batches separated by GO.
-- Each table holds the columns that the program's SQL reads and writes, named as that SQL names
-- them. The kanban views and the h_p_IFCLD_T8ERP* procedures read the ERP's tables
-- (stubs/Erp/erp.sql stands in for them here).

-- ============================== tables ==============================
CREATE TABLE CSR_WorkRecord_Defect (
    defect_code nvarchar(100),
    wo_code nvarchar(100),
    lm_date datetime,
    step_code nvarchar(100),
    partnumber nvarchar(100),
    defect_qty decimal(18,4),
    style nvarchar(50),
    lm_user nvarchar(100),
    record_id int,
    step_seq int,
    remarks nvarchar(500),
    updatereportuser nvarchar(100),
    updatereportdate datetime,
    verify nvarchar(50),
    verifyuser nvarchar(100),
    verifydate datetime
);
GO

CREATE TABLE CSR_WorkRecord_DefectHandle (
    wo_code nvarchar(100),
    partnumber nvarchar(100),
    step_code nvarchar(100),
    style nvarchar(50),
    repair_qty decimal(18,4),
    bad_qty decimal(18,4),
    defect_code nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    record_subid int,
    step_seq int
);
GO

CREATE TABLE mes_tk_wms_stock (
    part_number nvarchar(100),
    tote_id nvarchar(100),
    qty decimal(18,4),
    location_code nvarchar(100),
    flow_card nvarchar(100),
    barcode nvarchar(100),
    lot_no nvarchar(100),
    supplier_name nvarchar(200),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE T_Bas_Login (
    usercode nvarchar(100),
    origin nvarchar(50),
    status nvarchar(50),
    indate datetime,
    outdate datetime
);
GO

CREATE TABLE T_Bas_User_Operlog (
    usercode nvarchar(100),
    oper_date datetime,
    oper_type nvarchar(50),
    description nvarchar(500),
    origin nvarchar(50)
);
GO

CREATE TABLE T_CodeRules (
    rightcode nvarchar(100),
    rightname nvarchar(200),
    prefix nvarchar(100),
    filingdate nvarchar(50),
    incbit int,
    value nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE T_Dict (
    code nvarchar(100),
    name nvarchar(200),
    dict_type nvarchar(50)
);
GO

CREATE TABLE T_Sec_Loca (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    stock_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE T_Sec_Stck (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TAnDnMessagePush (
    m_id int,
    type nvarchar(100),
    resp_user nvarchar(100),
    wkshp_code nvarchar(100),
    eqp_code nvarchar(100),
    status nvarchar(50)
);
GO

CREATE TABLE TAnDon_Roul_ConFig (
    id int IDENTITY(1,1) PRIMARY KEY,
    wkshp_code nvarchar(100),
    andotype_code nvarchar(100),
    is_delete nvarchar(50) DEFAULT '0',
    enable nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TAnDon_Roul_ConFigUser (
    id int IDENTITY(1,1) PRIMARY KEY,
    ando_cogfigid int,
    usercode nvarchar(100)
);
GO

CREATE TABLE TAnDon_Task_Info (
    id int IDENTITY(1,1) PRIMARY KEY,
    eqp_code nvarchar(100),
    wkshp_code nvarchar(100),
    start_user nvarchar(100),
    start_date datetime,
    status nvarchar(50),
    type nvarchar(100),
    resp_user nvarchar(100),
    resp_date datetime,
    taking nvarchar(100)
);
GO

CREATE TABLE TAnDonType (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    is_delete nvarchar(50) DEFAULT '0',
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TBas_wkshift_info (
    code nvarchar(100),
    name nvarchar(200),
    duration decimal(18,4),
    wktme1_start nvarchar(50),
    wktme2_start nvarchar(50),
    wktme3_start nvarchar(50),
    wktme4_start nvarchar(50),
    wktme5_start nvarchar(50)
);
GO

CREATE TABLE TBom_Deta (
    m_id int,
    seq int,
    smateriel_code nvarchar(100),
    base_quantity decimal(18,4),
    loss_quantity decimal(18,4),
    total_quantity decimal(18,4),
    pn_type nvarchar(50)
);
GO

CREATE TABLE TBom_Main (
    id int IDENTITY(1,1) PRIMARY KEY,
    materiel_code nvarchar(100),
    quantity decimal(18,4),
    status nvarchar(50),
    version nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    startdate datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TContainer (
    code nvarchar(100),
    name nvarchar(200),
    weight decimal(18,4),
    containertype nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TCustomer (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    mtype nvarchar(50),
    btype nvarchar(50),
    htype nvarchar(50),
    conttacts nvarchar(200),
    conttphone nvarchar(200),
    addr nvarchar(200),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TDefect (
    code nvarchar(100),
    name nvarchar(200),
    descr nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TDefect_Step (
    defect_code nvarchar(100),
    step_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqp_Repair (
    repair_code nvarchar(100),
    docu_date datetime,
    status nvarchar(50),
    wksp_code nvarchar(100),
    eqp_code nvarchar(100),
    repair_person nvarchar(100),
    repair_date datetime,
    repair_content nvarchar(500),
    repair_part nvarchar(500),
    failure_descript nvarchar(500),
    is_shutdown nvarchar(50),
    source_wo nvarchar(100),
    is_verifi nvarchar(50),
    verify_result nvarchar(50),
    verify_person nvarchar(100),
    verify_date datetime
);
GO

CREATE TABLE TEqp_RepairImage (
    source_wo nvarchar(100),
    wo_type nvarchar(50),
    img1url nvarchar(500),
    img2url nvarchar(500)
);
GO

CREATE TABLE TEqp_RepairRequest (
    docu_code nvarchar(100),
    docu_date datetime,
    status nvarchar(50),
    wksp_code nvarchar(100),
    eqp_code nvarchar(100),
    request_person nvarchar(100),
    request_date datetime,
    failure_descript nvarchar(500),
    source nvarchar(50)
);
GO

CREATE TABLE TEqpchk_Deta (
    seq int,
    code nvarchar(100),
    name nvarchar(200),
    eqpchk_main_code nvarchar(100),
    cycle nvarchar(50),
    chkdesc nvarchar(500),
    isscan nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TEqpchk_Eqp (
    eqp_code nvarchar(100),
    eqpchkmain_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpchk_Item (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    isscan nvarchar(50),
    cycle nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpchk_Main (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    iscontr nvarchar(50),
    is_checkeqp nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpchk_Proc_Deta (
    seq int,
    djwo nvarchar(100),
    eqpchkdeta_code nvarchar(100),
    chk_cyc nvarchar(50),
    result nvarchar(50),
    chk_value nvarchar(50),
    remark nvarchar(500)
);
GO

CREATE TABLE TEqpchk_Proc_Main (
    djwo nvarchar(100),
    eqp_code nvarchar(100),
    eqpchkmain_code nvarchar(100),
    chk_user nvarchar(100),
    chk_date datetime,
    chk_result nvarchar(50)
);
GO

CREATE TABLE TEqpGroup (
    code nvarchar(100),
    name nvarchar(200),
    eqptype_code nvarchar(100),
    remark nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpInfo (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    wksp_code nvarchar(100),
    eqptype_code nvarchar(100),
    eqpgroup_code nvarchar(100),
    line_code nvarchar(100),
    input_date datetime,
    operation_ration decimal(18,4),
    enable nvarchar(50),
    opc_uom nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpmai_Deta (
    seq int,
    code nvarchar(100),
    name nvarchar(200),
    eapmai_code nvarchar(100),
    chk_desc nvarchar(500),
    isscan nvarchar(50),
    cycle nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TEqpmai_Eqp (
    eqp_code nvarchar(100),
    eapmai_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpmai_Item (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    isscan nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0',
    cycle nvarchar(50)
);
GO

CREATE TABLE TEqpmai_Main (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    main_cycle nvarchar(50),
    is_repaireqp nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TEqpmaint_Proc_Deta (
    seq int,
    bywo nvarchar(100),
    eqpmaideta_code nvarchar(100),
    result nvarchar(50),
    maint_cyc nvarchar(50),
    maint_value nvarchar(50),
    remark nvarchar(500)
);
GO

CREATE TABLE TEqpmaint_Proc_Main (
    bywo nvarchar(100),
    eqp_code nvarchar(100),
    eqpmaint_code nvarchar(100),
    maint_cyc nvarchar(50),
    maint_result nvarchar(50),
    maint_user nvarchar(100),
    maint_date datetime
);
GO

CREATE TABLE TEqpType (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    remark nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TFlw_Rout (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    description nvarchar(500),
    enable nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TFlw_Rtdt (
    step_code nvarchar(100),
    rout_code nvarchar(100),
    seq int,
    first_choke nvarchar(50),
    last_choke nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TFlw_Rteqp (
    eqp_code nvarchar(100),
    step_code nvarchar(100),
    style nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TGroup (
    group_code nvarchar(100),
    group_name nvarchar(200),
    description nvarchar(500),
    is_delete nvarchar(50) DEFAULT '0',
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TK_Sop_Matfile (
    id int IDENTITY(1,1) PRIMARY KEY,
    materiel_code nvarchar(100),
    eqptype_code nvarchar(100),
    filetype_code nvarchar(100),
    file_name nvarchar(200),
    define_name nvarchar(200),
    file_version nvarchar(50),
    file_path nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TK_WorkRecord_Verify (
    wo_code nvarchar(100),
    partnumber nvarchar(100),
    step_code nvarchar(100),
    task_qty decimal(18,4),
    report_qty decimal(18,4),
    unprice decimal(18,4),
    bad_money decimal(18,4),
    usercode nvarchar(100),
    report_date datetime,
    report_id int,
    report_sbid int,
    wkshp_code nvarchar(100),
    eqp_code nvarchar(100),
    route_code nvarchar(100),
    step_seq int,
    flw_type nvarchar(50),
    first_choke nvarchar(50),
    last_choke nvarchar(50),
    usergroup_code nvarchar(100),
    report_dvalue decimal(18,4),
    ng_qty decimal(18,4),
    ng_dvalue decimal(18,4),
    bad_qty decimal(18,4),
    bad_dvalue decimal(18,4),
    badmoney_dvalue decimal(18,4)
);
GO

CREATE TABLE TK_Wrk_Allo (
    wo_code nvarchar(100),
    seq int,
    materiel_code nvarchar(100),
    materieltype nvarchar(50),
    bom_id int
);
GO

CREATE TABLE TK_Wrk_EqpAps (
    wo_code nvarchar(100),
    step_taid int,
    eqp_code nvarchar(100),
    time_start datetime,
    time_end datetime,
    alloc_qty decimal(18,4),
    status nvarchar(50)
);
GO

CREATE TABLE TK_Wrk_EqpApsSum (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo_code nvarchar(100),
    eqp_code nvarchar(100),
    step_taid int,
    p_date datetime,
    t_date datetime,
    qty decimal(18,4),
    status nvarchar(50)
);
GO

CREATE TABLE TK_Wrk_EqpSum_Allo (
    m_id int,
    seq int,
    invcode nvarchar(100),
    qty decimal(18,4),
    wo_code nvarchar(100),
    pn_type nvarchar(50)
);
GO

CREATE TABLE TK_Wrk_Man (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo_code nvarchar(100),
    plan_qty decimal(18,4),
    materiel_code nvarchar(100),
    m_po nvarchar(100),
    sourceid int,
    status nvarchar(50),
    wkshp_code nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0',
    route_code nvarchar(100),
    bom_id int,
    wotype nvarchar(50),
    stck_code nvarchar(100),
    lm_user nvarchar(100),
    plan_startdate datetime,
    plan_enddate datetime,
    piroque nvarchar(50),
    closeuser nvarchar(100),
    closedate datetime,
    isaps nvarchar(50),
    exchag nvarchar(50),
    allocfag nvarchar(50)
);
GO

CREATE TABLE TK_Wrk_OutRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo_code nvarchar(100),
    step_code nvarchar(100),
    materiel_code nvarchar(100),
    sqty decimal(18,4),
    wx_code nvarchar(100),
    style nvarchar(50),
    lm_date datetime,
    fqty decimal(18,4),
    ng_qty decimal(18,4) DEFAULT 0,
    bad_qty decimal(18,4) DEFAULT 0,
    step_seq int,
    lm_user nvarchar(100)
);
GO

CREATE TABLE TK_Wrk_OutRecordSub (
    m_id int,
    out_person nvarchar(100),
    out_time datetime,
    in_person nvarchar(100),
    in_time datetime,
    wx_code nvarchar(100),
    fqty decimal(18,4),
    style nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    sqty decimal(18,4),
    ng_qty decimal(18,4),
    bad_qty decimal(18,4) DEFAULT 0
);
GO

CREATE TABLE TK_Wrk_Record (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo_code nvarchar(100),
    style nvarchar(50),
    step_seq int,
    step_code nvarchar(100),
    materiel_code nvarchar(100),
    eqp_code nvarchar(100),
    good_qty decimal(18,4),
    lm_date datetime,
    task_qty decimal(18,4),
    lm_user nvarchar(100),
    open_person nvarchar(100),
    open_time datetime,
    start_qty decimal(18,4),
    ng_qty decimal(18,4),
    bad_qty decimal(18,4) DEFAULT 0
);
GO

CREATE TABLE TK_Wrk_RecordSub (
    id int IDENTITY(1,1) PRIMARY KEY,
    m_id int,
    report_date datetime,
    usergroup_code nvarchar(100),
    report_person nvarchar(100),
    eqp_code nvarchar(100),
    report_qty decimal(18,4),
    ng_qty decimal(18,4),
    style nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    bad_qty decimal(18,4) DEFAULT 0,
    verify nvarchar(50) DEFAULT 'N',
    bad_money decimal(18,4) DEFAULT 0,
    updatereportuser nvarchar(100),
    updatereportdate datetime,
    verifyuser nvarchar(100),
    verifydate datetime
);
GO

CREATE TABLE TK_Wrk_Step (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo_code nvarchar(100),
    good_qty decimal(18,4) DEFAULT 0,
    ng_qty decimal(18,4) DEFAULT 0,
    bad_qty decimal(18,4) DEFAULT 0,
    isend nvarchar(50),
    seq int,
    step_code nvarchar(100),
    plan_qty decimal(18,4),
    status nvarchar(50),
    route_code nvarchar(100),
    plan_startdate datetime,
    plan_enddate datetime,
    isbott nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    sched_qty decimal(18,4)
);
GO

CREATE TABLE TKimp_Ewo (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo nvarchar(100),
    saleOrderCode nvarchar(100),
    planstartdate datetime,
    planenddate datetime,
    status nvarchar(50),
    materiel_code nvarchar(100),
    qty decimal(18,4),
    relse_qty decimal(18,4),
    wkshp_code nvarchar(100),
    stck_code nvarchar(100),
    createuser nvarchar(100),
    createdate datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TMateriel_Info (
    id int IDENTITY(1,1) PRIMARY KEY,
    partcode nvarchar(100),
    partname nvarchar(200),
    partspec nvarchar(200),
    uom_code nvarchar(100),
    stocktype_code nvarchar(100),
    materieltype_code nvarchar(100),
    stck_code nvarchar(100),
    maxqty decimal(18,4),
    minqty decimal(18,4),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0',
    default_route nvarchar(100),
    proute_id nvarchar(50)
);
GO

CREATE TABLE TMateriel_Route (
    materiel_code nvarchar(100),
    route_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TMateriel_Type (
    id int IDENTITY(1,1) PRIMARY KEY,
    code nvarchar(100),
    name nvarchar(200),
    dict_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TOrganization (
    id int IDENTITY(1,1) PRIMARY KEY,
    org_code nvarchar(100),
    org_name nvarchar(200),
    description nvarchar(50),
    parent_id int DEFAULT 0,
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete int DEFAULT 0
);
GO

CREATE TABLE TPrteEqp_Stad (
    eqp_code nvarchar(100),
    materiel_code nvarchar(100),
    stand_value decimal(18,4),
    route_code nvarchar(100),
    unprice decimal(18,4),
    eqp_value decimal(18,4),
    cavity_qty decimal(18,4),
    wkspcode nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    step_code nvarchar(100)
);
GO

CREATE TABLE TRight (
    right_code nvarchar(100),
    right_name nvarchar(200),
    right_seq int,
    is_delete nvarchar(50) DEFAULT '0',
    imgurl nvarchar(500),
    parent_id nvarchar(100),
    Type nvarchar(50)
);
GO

CREATE TABLE TRole (
    id int IDENTITY(1,1) PRIMARY KEY,
    role_code nvarchar(100),
    role_name nvarchar(200),
    roletype_code nvarchar(100),
    is_delete nvarchar(50) DEFAULT '0',
    is_system nvarchar(50) DEFAULT '0',
    description nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_user nvarchar(50) DEFAULT 'N',
    is_right nvarchar(50) DEFAULT 'N'
);
GO

CREATE TABLE TRoleRightRelation (
    right_code nvarchar(100),
    role_code nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TRoleType (
    roletype_code nvarchar(100),
    roletype_name nvarchar(200),
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TStation (
    code nvarchar(100),
    name nvarchar(200),
    stationtype nvarchar(100),
    wksp_code nvarchar(100),
    line_name nvarchar(200),
    enable nvarchar(50),
    datamark1 nvarchar(100),
    datamark2 nvarchar(100),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TStep (
    id int IDENTITY(1,1) PRIMARY KEY,
    stepcode nvarchar(100),
    stepname nvarchar(200),
    flwtype nvarchar(50),
    enable nvarchar(50),
    descr nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_eqp nvarchar(50),
    is_defect nvarchar(50),
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TStepCheckItem (
    code nvarchar(100),
    name nvarchar(200),
    descr nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TStepCheckRecord (
    id int IDENTITY(1,1) PRIMARY KEY,
    wo_code nvarchar(100),
    partcode nvarchar(100),
    step_code nvarchar(100),
    checkstaned_code nvarchar(100),
    check_user nvarchar(100),
    check_type nvarchar(50),
    check_typename nvarchar(200),
    check_result nvarchar(50),
    check_descr nvarchar(500),
    check_qty decimal(18,4),
    lm_date datetime,
    lm_user nvarchar(100)
);
GO

CREATE TABLE TStepCheckRecordSub (
    m_id int,
    checkitem_seq int,
    checkitem_code nvarchar(100),
    checkitem_name nvarchar(200),
    checkitem_descr nvarchar(500),
    check_result nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    partname nvarchar(200),
    partspec nvarchar(200)
);
GO

CREATE TABLE TStepCheckStandard (
    code nvarchar(100),
    name nvarchar(200),
    descr nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TStepCheckStandardSub (
    stepstaned_code nvarchar(100),
    stepcheckitem_seq int,
    stepcheckitem_code nvarchar(100),
    stepcheckitem_desc nvarchar(500),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TSystemAnnouncement (
    id int IDENTITY(1,1) PRIMARY KEY,
    wksp_code nvarchar(100),
    title nvarchar(200),
    contents nvarchar(max),
    lm_user nvarchar(100),
    lm_date datetime,
    if_cancel nvarchar(50),
    cancel_date nvarchar(50),
    priority nvarchar(50),
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TTool (
    code nvarchar(100),
    name nvarchar(200),
    tooltype nvarchar(100),
    cavity_qty decimal(18,4),
    life_qty decimal(18,4),
    enable nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TToolchk_Deta (
    seq int,
    code nvarchar(100),
    name nvarchar(200),
    toolchk_main_code nvarchar(100),
    chkdesc nvarchar(500),
    cycle nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TToolchk_Main (
    code nvarchar(100),
    name nvarchar(200),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TToolmai_Deta (
    seq int,
    code nvarchar(100),
    name nvarchar(200),
    toolmai_main_code nvarchar(100),
    chk_desc nvarchar(500),
    mai_grade nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TToolmai_Main (
    code nvarchar(100),
    name nvarchar(200),
    lm_user nvarchar(100),
    lm_date datetime
);
GO

CREATE TABLE TUom (
    code nvarchar(100),
    name nvarchar(200),
    digdect int,
    r_ule nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    is_delete nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TUser (
    id int IDENTITY(1,1) PRIMARY KEY,
    usercode nvarchar(100),
    username nvarchar(200),
    password nvarchar(100),
    is_delete nvarchar(50) DEFAULT '0',
    enable nvarchar(50) DEFAULT 'Y',
    mobile nvarchar(200),
    email nvarchar(200),
    lm_user nvarchar(100),
    lm_date datetime,
    stu_torgcode nvarchar(100),
    wagetype nvarchar(50),
    usergroup_code nvarchar(100),
    is_role nvarchar(50) DEFAULT 'N',
    userclassid nvarchar(50) DEFAULT '0'
);
GO

CREATE TABLE TUserRoleRelation (
    role_code nvarchar(100),
    user_code nvarchar(100)
);
GO

CREATE TABLE TWkm_capac_plan (
    id int IDENTITY(1,1) PRIMARY KEY,
    wkshop nvarchar(100),
    eqp_typecode nvarchar(100),
    wkshift_code nvarchar(100),
    enable nvarchar(50),
    lm_user nvarchar(100),
    lm_date datetime,
    classtype nvarchar(50)
);
GO

CREATE TABLE TWkm_capac_plan_sub (
    m_id int,
    wkdate datetime,
    wkshift_code nvarchar(100)
);
GO

-- ============================== views ==============================

/* 采购看板左上 (PurchaseLeftTop): purchase order totals per month of the current year. */
CREATE VIEW h_v_DDKanBan_PurchaseLeftTop
AS
SELECT CONVERT(varchar(7), H.voucherdate, 120)                   AS yearmonth,
       COUNT(DISTINCT H.code)                                     AS ordercount,
       SUM(D.quantity)                                            AS orderqty,
       SUM(ISNULL(D.arrived_quantity, 0))                         AS arrivedqty,
       CASE WHEN SUM(D.quantity) = 0 THEN 0
            ELSE CAST(SUM(ISNULL(D.arrived_quantity, 0)) * 100.0 / SUM(D.quantity) AS decimal(18,2))
       END                                                        AS arrivalrate
FROM T8ERP_PurchaseOrder H
INNER JOIN T8ERP_PurchaseOrderDetail D ON D.order_id = H.id
WHERE YEAR(H.voucherdate) = YEAR(GETDATE())
GROUP BY CONVERT(varchar(7), H.voucherdate, 120);
GO

/* 采购看板左下 (PurchaseLeftBottom): per supplier ordered / arrived quantities this year. */
CREATE VIEW h_v_DDKanBan_PurchaseLeftBottom
AS
SELECT V.partner_code                                             AS vendorcode,
       V.partner_name                                             AS vendorname,
       COUNT(DISTINCT H.code)                                     AS ordercount,
       SUM(D.quantity)                                            AS orderqty,
       SUM(ISNULL(D.arrived_quantity, 0))                         AS arrivedqty,
       CASE WHEN SUM(D.quantity) = 0 THEN 0
            ELSE CAST(SUM(ISNULL(D.arrived_quantity, 0)) * 100.0 / SUM(D.quantity) AS decimal(18,2))
       END                                                        AS arrivalrate
FROM T8ERP_PurchaseOrder H
INNER JOIN T8ERP_PurchaseOrderDetail D ON D.order_id = H.id
INNER JOIN T8ERP_Partner V ON H.vendor_code = V.partner_code
WHERE YEAR(H.voucherdate) = YEAR(GETDATE())
GROUP BY V.partner_code, V.partner_name;
GO

/* 采购看板右 (PurchaseRight): open purchase order lines (not fully arrived) with due date. */
CREATE VIEW h_v_DDKanBan_PurchaseRight
AS
SELECT H.voucherdate,
       H.code                                                     AS pocode,
       V.partner_name                                             AS vendorname,
       I.inv_code                                                 AS partcode,
       I.inv_name                                                 AS partname,
       I.inv_spec                                                 AS partspec,
       I.unit_code                                                AS uomcode,
       D.quantity                                                 AS qty,
       ISNULL(D.arrived_quantity, 0)                              AS arrivedqty,
       D.quantity - ISNULL(D.arrived_quantity, 0)                 AS unarrivedqty,
       D.delivery_date                                            AS deliverydate,
       DATEDIFF(day, GETDATE(), D.delivery_date)                  AS warning
FROM T8ERP_PurchaseOrder H
INNER JOIN T8ERP_PurchaseOrderDetail D ON D.order_id = H.id
LEFT JOIN T8ERP_Partner V ON H.vendor_code = V.partner_code
LEFT JOIN T8ERP_Inventory I ON D.inventory_code = I.inv_code
WHERE D.quantity > ISNULL(D.arrived_quantity, 0);
GO

/* 仓库看板左上 (WareHouseTopLeft): inbound stock documents of the last 7 days.
   Needs voucherdate (ORDER BY voucherdate, KanBanManagerentDAL.cs:394). rdflag '1' = in. */
CREATE VIEW h_v_DDKanBan_WareHouseTopLeft
AS
SELECT R.voucherdate,
       R.code                                                     AS vouchercode,
       R.business_type                                            AS businesstype,
       W.wh_name                                                  AS warehousename,
       I.inv_code                                                 AS partcode,
       I.inv_name                                                 AS partname,
       I.inv_spec                                                 AS partspec,
       I.unit_code                                                AS uomcode,
       D.quantity                                                 AS qty
FROM T8ERP_RDRecord R
INNER JOIN T8ERP_RDRecordDetail D ON D.rd_id = R.id
LEFT JOIN T8ERP_Warehouse W ON R.warehouse_code = W.wh_code
LEFT JOIN T8ERP_Inventory I ON D.inventory_code = I.inv_code
WHERE R.rdflag = '1' AND DATEDIFF(day, R.voucherdate, GETDATE()) <= 7;
GO

/* 仓库看板左下 (WareHouseTopBottom): outbound stock documents of the last 7 days.
   Needs voucherdate (ORDER BY voucherdate, KanBanManagerentDAL.cs:418). rdflag '0' = out. */
CREATE VIEW h_v_DDKanBan_WareHouseTopBottom
AS
SELECT R.voucherdate,
       R.code                                                     AS vouchercode,
       R.business_type                                            AS businesstype,
       W.wh_name                                                  AS warehousename,
       I.inv_code                                                 AS partcode,
       I.inv_name                                                 AS partname,
       I.inv_spec                                                 AS partspec,
       I.unit_code                                                AS uomcode,
       D.quantity                                                 AS qty
FROM T8ERP_RDRecord R
INNER JOIN T8ERP_RDRecordDetail D ON D.rd_id = R.id
LEFT JOIN T8ERP_Warehouse W ON R.warehouse_code = W.wh_code
LEFT JOIN T8ERP_Inventory I ON D.inventory_code = I.inv_code
WHERE R.rdflag = '0' AND DATEDIFF(day, R.voucherdate, GETDATE()) <= 7;
GO

/* 仓库看板右上 (WareHouseRightTop): current stock per warehouse. */
CREATE VIEW h_v_DDKanBan_WareHouseRightTop
AS
SELECT W.wh_code                                                  AS warehousecode,
       W.wh_name                                                  AS warehousename,
       COUNT(DISTINCT S.inventory_code)                           AS itemcount,
       SUM(S.quantity)                                            AS qty
FROM T8ERP_CurrentStock S
INNER JOIN T8ERP_Warehouse W ON S.warehouse_code = W.wh_code
GROUP BY W.wh_code, W.wh_name;
GO

/* 仓库看板右下 (WareHouseRightBottom): items whose stock is below their safety stock. */
CREATE VIEW h_v_DDKanBan_WareHouseRightBottom
AS
SELECT I.inv_code                                                 AS partcode,
       I.inv_name                                                 AS partname,
       I.inv_spec                                                 AS partspec,
       I.unit_code                                                AS uomcode,
       ISNULL(S.qty, 0)                                           AS qty,
       I.min_qty                                                  AS safeqty
FROM T8ERP_Inventory I
LEFT JOIN (SELECT inventory_code, SUM(quantity) AS qty
           FROM T8ERP_CurrentStock GROUP BY inventory_code) S ON S.inventory_code = I.inv_code
WHERE I.min_qty > 0 AND ISNULL(S.qty, 0) < I.min_qty;
GO


-- ============================== procedures ==============================

/* h_p_T_RoleAssociationUserDisplay
   Called by: BasicSettingDAL.RoleAssociationUserTwo (BasicSettingDAL.cs:1231-1232) through
   DapperHelper.selectProcedure with one parameter "@role_code" (a TRole.role_code).
   The DataTable is returned to the client as is ("角色关联用户" display).
   Must return: every live user with his organisation and flag 'Y' when the user is linked to
   the role in TUserRoleRelation, else 'N' -- the same shape as the non-procedure variant
   RoleAssociationUser (BasicSettingDAL.cs:1201-1206): usercode, username, org_code, org_name, flag. */
CREATE PROCEDURE h_p_T_RoleAssociationUserDisplay
    @role_code nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT A.usercode,
           A.username,
           B.org_code,
           B.org_name,
           (CASE WHEN C.user_code IS NOT NULL THEN 'Y' ELSE 'N' END) AS flag
    FROM TUser A
    LEFT JOIN TOrganization B ON A.stu_torgcode = B.org_code
    LEFT JOIN (SELECT DISTINCT user_code FROM TUserRoleRelation WHERE role_code = @role_code) C
           ON A.usercode = C.user_code
    WHERE A.is_delete = '0' AND A.userclassid = '0'
    ORDER BY B.org_code, A.usercode;
END
GO

/* ---------------------------------------------------------------------
   h_p_T_WorkShopSelectLine
   Caller: DeviceManagerDAL.WorkShopSelectLine (DeviceManagerDAL.cs:399-400),
           DapperHelper.selectProcedure("h_p_T_WorkShopSelectLine", p) with
           p.Add("@workshop_code", workshopcode).
   Purpose ("车间联动线别"): the production lines under the chosen workshop,
           for the Line dropdown of the equipment ledger form. The whole DataTable
           is sent to the client. It must return code and name, like the workshop
           dropdown WorkShopSelect (DeviceManagerDAL.cs:372: org_code as code,
           org_name as name). The value is stored in TEqpInfo.line_code and joined
           back to TOrganization.org_code (DeviceManagerDAL.cs:469).
   Lines are the TOrganization children of the workshop row (parent_id -> id, the
   tree used in BasicSettingDAL.cs:72). Workshops have description = 'W'.
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_T_WorkShopSelectLine
    @workshop_code nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT L.org_code AS code,
           L.org_name AS name
    FROM TOrganization L
    INNER JOIN TOrganization W ON L.parent_id = W.id
    WHERE W.org_code = @workshop_code
      AND W.description = 'W'
      AND L.is_delete <> '1'
      AND W.is_delete <> '1'
    ORDER BY L.org_code;
END
GO

/* ---------------------------------------------------------------------
   h_p_IFCLD_T8ERPUnit
   Caller : ErpSyncMesDAL.SeaveSearchUnit (ErpSyncMesDAL.cs:31-35),
            DapperHelper.IsProcedure, parameter @username.
   Does   : upserts ERP units of measure into TUom (code, name, digdect,
            r_ule, lm_user, lm_date, is_delete).
   Returns: nothing (caller reads no result).
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_T8ERPUnit
    @username nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE t
       SET t.name      = e.unit_name,
           t.digdect   = e.unit_digits,
           t.r_ule     = e.unit_round_rule,
           t.is_delete = '0',
           t.lm_user   = @username,
           t.lm_date   = GETDATE()
      FROM TUom t
     INNER JOIN T8ERP_Unit e ON t.code = e.unit_code;

    INSERT INTO TUom (code, name, digdect, r_ule, is_delete, lm_user, lm_date)
    SELECT e.unit_code, e.unit_name, e.unit_digits, e.unit_round_rule, '0', @username, GETDATE()
      FROM T8ERP_Unit e
     WHERE NOT EXISTS (SELECT 1 FROM TUom t WHERE t.code = e.unit_code);
END
GO


/* ---------------------------------------------------------------------
   h_p_IFCLD_T8ERPInventory_Class
   Caller : ErpSyncMesDAL.SeaveSearchInventoryClass (ErpSyncMesDAL.cs:75-78),
            DapperHelper.IsProcedureNo: bare name as a text batch, no
            parameters.
   Does   : upserts ERP inventory classes into TMateriel_Type (code, name,
            dict_code = stock type, a T_Dict code with dict_type 'CHLX').
            No operator is passed, so lm_user is the fixed 'ERP'.
   Returns: nothing.
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_T8ERPInventory_Class
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE t
       SET t.name      = e.class_name,
           t.dict_code = e.stock_type_code,
           t.is_delete = '0',
           t.lm_user   = 'ERP',
           t.lm_date   = GETDATE()
      FROM TMateriel_Type t
     INNER JOIN T8ERP_InventoryClass e ON t.code = e.class_code;

    INSERT INTO TMateriel_Type (dict_code, code, name, is_delete, lm_user, lm_date)
    SELECT e.stock_type_code, e.class_code, e.class_name, '0', 'ERP', GETDATE()
      FROM T8ERP_InventoryClass e
     WHERE NOT EXISTS (SELECT 1 FROM TMateriel_Type t WHERE t.code = e.class_code);
END
GO


/* ---------------------------------------------------------------------
   h_p_IFCLD_T8ERPInventory
   Caller : ErpSyncMesDAL.SeaveSearchInventory (ErpSyncMesDAL.cs:117-119),
            DapperHelper.IsProcedure, parameter @username.
   Does   : upserts the ERP inventory master into TMateriel_Info, with the same
            columns that AddUpdateInventoryFile writes (ProductModelDAL.cs:489):
            partcode, partname, partspec, uom_code, stocktype_code,
            materieltype_code, stck_code, maxqty, minqty, lm_user, lm_date.
            New rows get proute_id='N' (no route linked yet) and is_delete='0'.
   Returns: nothing.
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_T8ERPInventory
    @username nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE m
       SET m.partname          = e.inv_name,
           m.partspec          = e.inv_spec,
           m.uom_code          = e.unit_code,
           m.stocktype_code    = e.stock_type_code,
           m.materieltype_code = e.class_code,
           m.stck_code         = e.warehouse_code,
           m.maxqty            = e.max_qty,
           m.minqty            = e.min_qty,
           m.is_delete         = '0',
           m.lm_user           = @username,
           m.lm_date           = GETDATE()
      FROM TMateriel_Info m
     INNER JOIN T8ERP_Inventory e ON m.partcode = e.inv_code;

    INSERT INTO TMateriel_Info (partcode, partname, partspec, uom_code, stocktype_code,
                                materieltype_code, stck_code, maxqty, minqty,
                                proute_id, default_route, is_delete, lm_user, lm_date)
    SELECT e.inv_code, e.inv_name, e.inv_spec, e.unit_code, e.stock_type_code,
           e.class_code, e.warehouse_code, e.max_qty, e.min_qty,
           'N', '', '0', @username, GETDATE()
      FROM T8ERP_Inventory e
     WHERE NOT EXISTS (SELECT 1 FROM TMateriel_Info m WHERE m.partcode = e.inv_code);
END
GO


/* ---------------------------------------------------------------------
   h_p_IFCLD_T8ERPWhareHousesLocation
   Caller : ErpSyncMesDAL.SeaveSearchWhareHouseLocation
            (ErpSyncMesDAL.cs:154-156), DapperHelper.IsProcedure, parameter
            @username.
   Does   : upserts ERP warehouses into T_Sec_Stck (code, name, description)
            and ERP storage locations into T_Sec_Loca (code, name,
            description, stock_code). The column lists are those that
            BasicSettingDAL writes for these two tables. Only T_Sec_Stck.code
            and .name come from this group's files; T_Sec_Stck.description,
            is_delete, lm_user, lm_date and all of T_Sec_Loca are other
            groups' tables and columns.
   Returns: nothing.
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_T8ERPWhareHousesLocation
    @username nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;

    /* warehouses */
    UPDATE s
       SET s.name        = e.wh_name,
           s.description = e.wh_memo,
           s.is_delete   = '0',
           s.lm_user     = @username,
           s.lm_date     = GETDATE()
      FROM T_Sec_Stck s
     INNER JOIN T8ERP_Warehouse e ON s.code = e.wh_code;

    INSERT INTO T_Sec_Stck (code, name, description, is_delete, lm_user, lm_date)
    SELECT e.wh_code, e.wh_name, e.wh_memo, '0', @username, GETDATE()
      FROM T8ERP_Warehouse e
     WHERE NOT EXISTS (SELECT 1 FROM T_Sec_Stck s WHERE s.code = e.wh_code);

    /* storage locations */
    UPDATE l
       SET l.name        = p.pos_name,
           l.description = p.pos_memo,
           l.stock_code  = p.wh_code,
           l.is_delete   = '0',
           l.lm_user     = @username,
           l.lm_date     = GETDATE()
      FROM T_Sec_Loca l
     INNER JOIN T8ERP_Position p ON l.code = p.pos_code;

    INSERT INTO T_Sec_Loca (code, name, description, stock_code, is_delete, lm_user, lm_date)
    SELECT p.pos_code, p.pos_name, p.pos_memo, p.wh_code, '0', @username, GETDATE()
      FROM T8ERP_Position p
     WHERE NOT EXISTS (SELECT 1 FROM T_Sec_Loca l WHERE l.code = p.pos_code);
END
GO


/* ---------------------------------------------------------------------
   h_p_IFCLD_T8ERPPartner
   Caller : ErpSyncMesDAL.SeaveSearchPartner (ErpSyncMesDAL.cs:193-195),
            DapperHelper.IsProcedure, parameter @username.
   Does   : upserts ERP business partners into TCustomer, with the columns
            that BasicSettingDAL.cs:1489 writes: code, name, mtype ('WG'
            purchase supplier), btype ('WX' outsourcing supplier, which
            ProductModelDAL.cs:1539 reads), htype (customer, 'KH' assumed),
            conttacts, conttphone, addr, lm_user, lm_date.
   Returns: nothing.
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_T8ERPPartner
    @username nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE c
       SET c.name       = e.partner_name,
           c.mtype      = CASE WHEN e.is_supplier   = 1 THEN 'WG' ELSE '' END,
           c.btype      = CASE WHEN e.is_outsourcer = 1 THEN 'WX' ELSE '' END,
           c.htype      = CASE WHEN e.is_customer   = 1 THEN 'KH' ELSE '' END,
           c.conttacts  = e.contact_person,
           c.conttphone = e.contact_phone,
           c.addr       = e.address,
           c.is_delete  = '0',
           c.lm_user    = @username,
           c.lm_date    = GETDATE()
      FROM TCustomer c
     INNER JOIN T8ERP_Partner e ON c.code = e.partner_code;

    INSERT INTO TCustomer (code, name, mtype, btype, htype, conttacts, conttphone, addr,
                           is_delete, lm_user, lm_date)
    SELECT e.partner_code, e.partner_name,
           CASE WHEN e.is_supplier   = 1 THEN 'WG' ELSE '' END,
           CASE WHEN e.is_outsourcer = 1 THEN 'WX' ELSE '' END,
           CASE WHEN e.is_customer   = 1 THEN 'KH' ELSE '' END,
           e.contact_person, e.contact_phone, e.address,
           '0', @username, GETDATE()
      FROM T8ERP_Partner e
     WHERE NOT EXISTS (SELECT 1 FROM TCustomer c WHERE c.code = e.partner_code);
END
GO


/* ---------------------------------------------------------------------
   h_p_IFCLD_T8ERPMO
   Caller : ErpSyncMesDAL.SeaveSearchErpOrder (ErpSyncMesDAL.cs:234-235),
            DapperHelper.IsProcedureNo: bare name as a text batch, no
            parameters.
   Does   : copies ERP production orders (MO) into TKimp_Ewo, the ERP-order
            import table that ProductionManagementDAL.ErpOrderSearch lists and
            from which MES work orders (TK_Wrk_Man, m_po = wo,
            sourceid = id) are created. Columns are the ones
            ProductionManagementDAL.cs:97-99 reads: id (identity), status,
            wo, saleOrderCode (KanBanManagerentDAL's line board), materiel_code, qty, relse_qty, wkshp_code, stck_code,
            planstartdate, planenddate, createuser, createdate, is_delete.
            TKimp_Ewo belongs to another group's files.
            New orders start with status 'NEW' and relse_qty 0. Orders still
            'NEW' (nothing released yet) get sales order, quantity and dates refreshed.
   Returns: nothing.
   --------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_T8ERPMO
AS
BEGIN
    SET NOCOUNT ON;

    UPDATE k
       SET k.saleOrderCode = e.so_code,
           k.materiel_code = e.inv_code,
           k.qty           = e.mo_qty,
           k.wkshp_code    = e.dept_code,
           k.stck_code     = e.wh_code,
           k.planstartdate = e.plan_start_date,
           k.planenddate   = e.plan_end_date
      FROM TKimp_Ewo k
     INNER JOIN T8ERP_MO e ON k.wo = e.mo_code
     WHERE k.status = 'NEW';

    INSERT INTO TKimp_Ewo (status, wo, saleOrderCode, materiel_code, qty, relse_qty, wkshp_code, stck_code,
                           planstartdate, planenddate, createuser, createdate, is_delete)
    SELECT 'NEW', e.mo_code, e.so_code, e.inv_code, e.mo_qty, 0, e.dept_code, e.wh_code,
           e.plan_start_date, e.plan_end_date, e.maker, e.create_date, '0'
      FROM T8ERP_MO e
     WHERE NOT EXISTS (SELECT 1 FROM TKimp_Ewo k WHERE k.wo = e.mo_code);
END
GO

/* -------------------------------------------------------------------------------------
   PROCEDURE h_p_IFCLD_MesReportDefectHandleSelect
   Caller: ProductionManagementDAL.StepScan.cs  MesOrderNgSubStepSearch(orderstepqrcode)
           DapperHelper.selectProcedure("h_p_IFCLD_MesReportDefectHandleSelect",
                 parameters "@ordercode" = work order code, "@stepcode" = step code)
   Purpose ("获取再制作工单信息", defect handling / rework of a scanned order step):
           list the reported lines of that order+step that still hold NG (defective, not yet
           handled) quantity, together with their defect codes, so the operator can enter
           repair_qty / bad_qty for each line.  The result is sent to the client as "data2"
           and comes back unchanged (plus the entered quantities) as ReportDefectHandle.Data to
           ProductionManagementDAL.StepReport.cs EditOrderNgStepSeave, which reads per row:
             STYLE        'Z' = in-house report line (TK_Wrk_Record/TK_Wrk_RecordSub style 'B')
                          'S' = outsourcing receipt line (TK_Wrk_OutRecord/TK_Wrk_OutRecordSub style 'S')
             ID           header id: TK_Wrk_Record.id / TK_Wrk_OutRecord.id
                          (used as both "m_id=@m_id" on the sub table and "id=@id" on the header)
             M_ID         sub row's m_id (= header id); stored as CSR_WorkRecord_DefectHandle.record_subid,
                          which MesOrderStepDeleteSeave later deletes by the header id
             WO_CODE, STEP_CODE, MATERIEL_CODE, SEQ, DEFECT_CODE
             REPAIR_QTY, BAD_QTY  (returned as 0, filled in by the user)
           The caller only checks dt.Rows.Count > 0 (none -> "无可执行的生产任务").
   ------------------------------------------------------------------------------------- */
CREATE PROCEDURE h_p_IFCLD_MesReportDefectHandleSelect
    @ordercode nvarchar(100),
    @stepcode  nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;

    -- in-house report lines with NG quantity
    SELECT 'Z'                              AS style,
           A.id                             AS id,
           B.m_id                           AS m_id,
           B.id                             AS sub_id,
           A.wo_code                        AS wo_code,
           A.step_code                      AS step_code,
           S.stepname                       AS stepname,
           A.step_seq                       AS seq,
           A.materiel_code                  AS materiel_code,
           P.partname                       AS partname,
           P.partspec                       AS partspec,
           A.eqp_code                       AS eqp_code,
           B.report_person                  AS usercode,
           B.report_date                    AS report_date,
           D.defect_code                    AS defect_code,
           F.name                           AS defect_name,
           B.ng_qty                         AS ng_qty,
           CAST(0 AS decimal(18,4))         AS repair_qty,
           CAST(0 AS decimal(18,4))         AS bad_qty
    FROM TK_Wrk_Record A
    INNER JOIN TK_Wrk_RecordSub B      ON B.m_id = A.id AND B.style = 'B'
    LEFT JOIN  CSR_WorkRecord_Defect D ON D.record_id = A.id AND D.style = 'B'
    LEFT JOIN  TDefect F               ON F.code = D.defect_code
    LEFT JOIN  TStep S                 ON S.stepcode = A.step_code
    LEFT JOIN  TMateriel_Info P        ON P.partcode = A.materiel_code
    WHERE A.wo_code = @ordercode
      AND A.step_code = @stepcode
      AND A.style = 'B'
      AND B.ng_qty > 0

    UNION ALL

    -- outsourcing receipt lines with NG quantity
    SELECT 'S',
           A.id,
           B.m_id,
           NULL,
           A.wo_code,
           A.step_code,
           S.stepname,
           A.step_seq,
           A.materiel_code,
           P.partname,
           P.partspec,
           A.wx_code,
           B.in_person,
           B.in_time,
           D.defect_code,
           F.name,
           B.ng_qty,
           CAST(0 AS decimal(18,4)),
           CAST(0 AS decimal(18,4))
    FROM TK_Wrk_OutRecord A
    INNER JOIN TK_Wrk_OutRecordSub B   ON B.m_id = A.id AND B.style = 'S'
    LEFT JOIN  CSR_WorkRecord_Defect D ON D.record_id = A.id AND D.style = 'S'
    LEFT JOIN  TDefect F               ON F.code = D.defect_code
    LEFT JOIN  TStep S                 ON S.stepcode = A.step_code
    LEFT JOIN  TMateriel_Info P        ON P.partcode = A.materiel_code
    WHERE A.wo_code = @ordercode
      AND A.step_code = @stepcode
      AND A.style = 'S'
      AND B.ng_qty > 0

    ORDER BY style, id;
END
GO

-- ============================== seed rows ==============================

/* =====================================================================
   SEED ROWS
   T_Dict, dict_type 'CHLX' (存货类型 = stock / inventory type). It is read by
   ProductModelDAL.cs:29 (StockTypeSelect dropdown) and joined at :74, :448,
   :814, :1774, but no code anywhere in src writes T_Dict. Without these rows
   the stock-type dropdown is empty, so no material type or material can be
   given a stock type. The codes are invented: the code never tests a
   specific value.
   ===================================================================== */
INSERT INTO T_Dict (dict_type, code, name) VALUES ('CHLX', 'YCL', N'原材料');
INSERT INTO T_Dict (dict_type, code, name) VALUES ('CHLX', 'BCP', N'半成品');
INSERT INTO T_Dict (dict_type, code, name) VALUES ('CHLX', 'CP',  N'成品');
INSERT INTO T_Dict (dict_type, code, name) VALUES ('CHLX', 'FL',  N'辅料');
GO

/* -------------------------------------------------------------------------------------
   SEED ROWS
   TBas_wkshift_info (shift schemes) is read by ProductionManagementDAL.ReportUndoCloseAndCapacity.cs and
   ProductionManagementDAL.PlanAndScheduling.cs (capacity plan calendar, advanced scheduling), but no
   code anywhere in src/ inserts into it, and capacity planning cannot offer any shift without
   rows.  Two plain shift schemes so the screens work on a fresh database (drop if the team
   provides shift data elsewhere).  wktmeN_start are time-of-day texts 'HH:mm'.
   ------------------------------------------------------------------------------------- */
INSERT INTO TBas_wkshift_info (code, name, duration, wktme1_start, wktme2_start, wktme3_start, wktme4_start, wktme5_start)
VALUES (N'BC01', N'白班', 8,  N'08:00', N'', N'', N'', N'');
INSERT INTO TBas_wkshift_info (code, name, duration, wktme1_start, wktme2_start, wktme3_start, wktme4_start, wktme5_start)
VALUES (N'BC02', N'两班', 16, N'08:00', N'20:00', N'', N'', N'');
GO

/* The first administrator (admin / 123456) with the built-in role "系统管理员" holding every
   right, and the menu rights (TRight) that LoginMenu reads: top entries have parent_id '0',
   entries below them name their parent's right_code; Type is the login's usertype (PC or APP).
   No route writes TRight, so a fresh database needs these rows to show any menu. */
INSERT INTO TUser (usercode, username, password, is_delete, enable, userclassid, is_role, lm_user, lm_date) VALUES ('admin', N'管理员', '123456', '0', 'Y', '0', 'Y', 'admin', GETDATE());
INSERT INTO TRole (role_code, role_name, is_delete, is_system, description, lm_user, lm_date, is_user, is_right) VALUES ('admin', N'系统管理员', '0', '1', N'内置角色', 'admin', GETDATE(), 'Y', 'Y');
INSERT INTO TUserRoleRelation (role_code, user_code) VALUES ('admin', 'admin');
INSERT INTO TRight (right_code, right_name, right_seq, parent_id, Type, imgurl, is_delete) VALUES
('1000', N'基础设置', 1, '0', 'PC', '', '0'),
('1001', N'组织架构', 1, '1000', 'PC', '', '0'),
('1002', N'用户清单', 2, '1000', 'PC', '', '0'),
('1003', N'用户组', 3, '1000', 'PC', '', '0'),
('1004', N'角色类型', 4, '1000', 'PC', '', '0'),
('1005', N'角色权限', 5, '1000', 'PC', '', '0'),
('1006', N'往来单位', 6, '1000', 'PC', '', '0'),
('1007', N'安灯类型', 7, '1000', 'PC', '', '0'),
('1008', N'安灯响应', 8, '1000', 'PC', '', '0'),
('1010', N'制造模型', 2, '0', 'PC', '', '0'),
('1011', N'存货类型', 1, '1010', 'PC', '', '0'),
('1012', N'计量单位', 2, '1010', 'PC', '', '0'),
('1013', N'存货档案', 3, '1010', 'PC', '', '0'),
('1014', N'物料清单', 4, '1010', 'PC', '', '0'),
('1015', N'工艺路线', 5, '1010', 'PC', '', '0'),
('1016', N'工序定义', 6, '1010', 'PC', '', '0'),
('1017', N'节拍工价', 7, '1010', 'PC', '', '0'),
('1020', N'设备管理', 3, '0', 'PC', '', '0'),
('1021', N'设备类型', 1, '1020', 'PC', '', '0'),
('1022', N'设备组', 2, '1020', 'PC', '', '0'),
('1023', N'设备清单', 3, '1020', 'PC', '', '0'),
('1024', N'点检项目', 4, '1020', 'PC', '', '0'),
('1025', N'保养项目', 5, '1020', 'PC', '', '0'),
('1026', N'点检标准', 6, '1020', 'PC', '', '0'),
('1027', N'点检记录', 7, '1020', 'PC', '', '0'),
('1028', N'保养记录', 8, '1020', 'PC', '', '0'),
('1029', N'维修记录', 9, '1020', 'PC', '', '0'),
('1030', N'生产管理', 4, '0', 'PC', '', '0'),
('1031', N'ERP订单', 1, '1030', 'PC', '', '0'),
('1032', N'生产工单', 2, '1030', 'PC', '', '0'),
('1033', N'工序报工', 3, '1030', 'PC', '', '0'),
('1034', N'委外工序', 4, '1030', 'PC', '', '0'),
('1035', N'不良处理', 5, '1030', 'PC', '', '0'),
('1036', N'工序检验', 6, '1030', 'PC', '', '0'),
('1037', N'报工审核', 7, '1030', 'PC', '', '0'),
('1038', N'产能计划', 8, '1030', 'PC', '', '0'),
('1039', N'高级排程', 9, '1030', 'PC', '', '0'),
('1040', N'质量管理', 5, '0', 'PC', '', '0'),
('1041', N'缺陷定义', 1, '1040', 'PC', '', '0'),
('1042', N'检验标准', 2, '1040', 'PC', '', '0'),
('1043', N'检验项目', 3, '1040', 'PC', '', '0'),
('1044', N'检验记录', 4, '1040', 'PC', '', '0'),
('1050', N'报表管理', 6, '0', 'PC', '', '0'),
('1051', N'委外报工记录报表', 1, '1050', 'PC', '', '0'),
('1052', N'班组计件工资报表', 2, '1050', 'PC', '', '0'),
('1053', N'人员工资明细报表', 3, '1050', 'PC', '', '0'),
('1054', N'不良明细报表', 4, '1050', 'PC', '', '0'),
('1055', N'工序不良统计', 5, '1050', 'PC', '', '0'),
('1056', N'维修明细报表', 6, '1050', 'PC', '', '0'),
('1060', N'仓库管理', 7, '0', 'PC', '', '0'),
('1061', N'仓库定义', 1, '1060', 'PC', '', '0'),
('1062', N'库位定义', 2, '1060', 'PC', '', '0'),
('1070', N'系统设置', 8, '0', 'PC', '', '0'),
('1071', N'编码规则', 1, '1070', 'PC', '', '0'),
('1072', N'系统公告', 2, '1070', 'PC', '', '0'),
('1073', N'SOP文件', 3, '1070', 'PC', '', '0'),
('1080', N'看板管理', 9, '0', 'PC', '', '0'),
('1081', N'车间看板', 1, '1080', 'PC', '', '0'),
('1082', N'采购看板', 2, '1080', 'PC', '', '0'),
('1083', N'仓库看板', 3, '1080', 'PC', '', '0'),
('2000', N'生产', 10, '0', 'APP', '', '0'),
('2010', N'工序开工', 1, '2000', 'APP', '', '0'),
('2011', N'工序报工', 2, '2000', 'APP', '', '0'),
('2012', N'工序检验', 3, '2000', 'APP', '', '0'),
('2030', N'设备', 11, '0', 'APP', '', '0'),
('2040', N'设备点检', 1, '2030', 'APP', '', '0'),
('2041', N'设备保养', 2, '2030', 'APP', '', '0'),
('2042', N'设备报修', 3, '2030', 'APP', '', '0'),
('2043', N'设备维修', 4, '2030', 'APP', '', '0'),
('2044', N'维修验证', 5, '2030', 'APP', '', '0'),
('2045', N'安灯呼叫', 6, '2030', 'APP', '', '0'),
('2046', N'安灯响应', 7, '2030', 'APP', '', '0');
INSERT INTO TRoleRightRelation (right_code, role_code, lm_user, lm_date, is_delete)
SELECT right_code, 'admin', 'admin', GETDATE(), '0' FROM TRight WHERE parent_id <> '0';
GO

/* The program predicts a new row's id as IDENT_CURRENT('T')+1 before it inserts it. On a table
   that has never held a row, SQL Server answers the seed, so the first guess would be one too
   high: each of these tables holds a row and loses it again, as in a database in use. */
INSERT INTO TAnDon_Roul_ConFig DEFAULT VALUES;
DELETE FROM TAnDon_Roul_ConFig;
INSERT INTO TAnDon_Task_Info DEFAULT VALUES;
DELETE FROM TAnDon_Task_Info;
INSERT INTO TBom_Main DEFAULT VALUES;
DELETE FROM TBom_Main;
INSERT INTO TK_Wrk_Record DEFAULT VALUES;
DELETE FROM TK_Wrk_Record;
INSERT INTO TK_Wrk_OutRecord DEFAULT VALUES;
DELETE FROM TK_Wrk_OutRecord;
GO
