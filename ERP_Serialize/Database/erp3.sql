-- The ERP database (erp3): the tables that ERP Project Management Studio reads and writes.

-- Applications and their modules.

CREATE TABLE tbl_meta_application (
    application_pid nvarchar(100) NOT NULL PRIMARY KEY,
    appcode nvarchar(50) NOT NULL,
    appname nvarchar(200) NOT NULL,
    AppDescription nvarchar(max) NULL,
    systemdefined bit NULL
)

CREATE TABLE tbl_meta_modules (
    module_pid nvarchar(100) NOT NULL PRIMARY KEY,
    application_fid nvarchar(100) NOT NULL,
    modulename nvarchar(200) NOT NULL,
    ModuleDescription nvarchar(max) NULL,
    systemdefined bit NULL,
    isolated bit NULL
)

-- The metadata that a deployed package exports, owned by an application or a module.

CREATE TABLE tbl_meta_entities (
    entity_pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_meta_fieldinfo (
    FieldInfo_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_meta_fieldinfo_changes (
    FieldInfoChanges_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL
)

CREATE TABLE tbl_meta_entityrelations (
    EntityRelation_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_meta_layout (
    Layout_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_meta_reports (
    Report_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_CORE_Workflows (
    Workflow_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_CORE_WorkflowScenarios (
    WFScenario_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_core_reportfolders (
    ReportFolder_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_meta_menusystem (
    Menu_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL
)

CREATE TABLE tbl_meta_actionbuttons (
    ActionButton_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL,
    IsDeleted bit NULL
)

CREATE TABLE tbl_meta_predefinedlist (
    PredDefList_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL
)

CREATE TABLE tbl_meta_predefinedlistvalues (
    PredDefListValue_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    PredDefList_fid nvarchar(100) NULL,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL
)

CREATE TABLE tbl_sys_permissionlist (
    Permission_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    systemdefined bit NULL
)

CREATE TABLE tbl_core_resources (
    Resources_Pid nvarchar(100) NOT NULL PRIMARY KEY,
    OwnerApplication nvarchar(100) NULL,
    OwnerModule nvarchar(100) NULL,
    issystemdefined bit NULL,
    IsDeleted bit NULL
)
