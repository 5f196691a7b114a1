-- Stand-in for the ERP database (T8), which can't be had here: only the tables and columns that
-- db/schema.sql's ERP procedures (h_p_IFCLD_T8ERP*) and kanban views (h_v_DDKanBan_*) read.
-- The SQL Server stand-in applies it before db/schema.sql; tests fill it through the stand-in.
CREATE TABLE T8ERP_Unit (
    unit_code nvarchar(100),
    unit_name nvarchar(200),
    unit_digits int,
    unit_round_rule nvarchar(50)
);
GO
CREATE TABLE T8ERP_InventoryClass (
    class_code nvarchar(100),
    class_name nvarchar(200),
    stock_type_code nvarchar(100)
);
GO
CREATE TABLE T8ERP_Inventory (
    inv_code nvarchar(100),
    inv_name nvarchar(200),
    inv_spec nvarchar(200),
    unit_code nvarchar(100),
    stock_type_code nvarchar(100),
    class_code nvarchar(100),
    warehouse_code nvarchar(100),
    max_qty decimal(18,4),
    min_qty decimal(18,4)
);
GO
CREATE TABLE T8ERP_Warehouse (
    wh_code nvarchar(100),
    wh_name nvarchar(200),
    wh_memo nvarchar(500)
);
GO
CREATE TABLE T8ERP_Position (
    pos_code nvarchar(100),
    pos_name nvarchar(200),
    pos_memo nvarchar(500),
    wh_code nvarchar(100)
);
GO
CREATE TABLE T8ERP_Partner (
    partner_code nvarchar(100),
    partner_name nvarchar(200),
    is_supplier int,
    is_outsourcer int,
    is_customer int,
    contact_person nvarchar(100),
    contact_phone nvarchar(200),
    address nvarchar(500)
);
GO
CREATE TABLE T8ERP_MO (
    mo_code nvarchar(100),
    so_code nvarchar(100),
    inv_code nvarchar(100),
    mo_qty decimal(18,4),
    dept_code nvarchar(100),
    wh_code nvarchar(100),
    plan_start_date datetime,
    plan_end_date datetime,
    maker nvarchar(100),
    create_date datetime
);
GO
CREATE TABLE T8ERP_PurchaseOrder (
    id int,
    code nvarchar(100),
    voucherdate datetime,
    vendor_code nvarchar(100)
);
GO
CREATE TABLE T8ERP_PurchaseOrderDetail (
    order_id int,
    inventory_code nvarchar(100),
    quantity decimal(18,4),
    arrived_quantity decimal(18,4),
    delivery_date datetime
);
GO
CREATE TABLE T8ERP_RDRecord (
    id int,
    code nvarchar(100),
    voucherdate datetime,
    rdflag nvarchar(50),
    business_type nvarchar(200),
    warehouse_code nvarchar(100)
);
GO
CREATE TABLE T8ERP_RDRecordDetail (
    rd_id int,
    inventory_code nvarchar(100),
    quantity decimal(18,4)
);
GO
CREATE TABLE T8ERP_CurrentStock (
    warehouse_code nvarchar(100),
    inventory_code nvarchar(100),
    quantity decimal(18,4)
);
GO
