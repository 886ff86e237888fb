-- 条码拆分打印程序用到的表与视图（SQL Server 与 PostgreSQL 均可执行）
CREATE TABLE Gy_Material (
    HItemID int NOT NULL PRIMARY KEY,
    HNumber varchar(50),
    HName varchar(200),
    HModel varchar(200)
);

CREATE TABLE Gy_BarCodeBill_Split (
    HItemId int NOT NULL PRIMARY KEY,
    HBarCode varchar(100) NOT NULL,
    HMaterID int,
    HQty decimal(18, 4),
    HBatchNo varchar(100),
    HSupName varchar(200),
    HPalletBillNo varchar(100),
    HProduceDate datetime,
    HSourceBillNo varchar(100),
    HIsPrintSuccess int NOT NULL DEFAULT 0,
    HLastPrintDate datetime,
    HPrintName varchar(100)
);
GO

CREATE VIEW h_v_IF_BarCodeBillList_Split AS
SELECT
    a.HBarCode AS 条码编号,
    b.HNumber AS 物料代码,
    b.HName AS 物料名称,
    b.HModel AS 规格型号,
    a.HBatchNo AS 批号,
    a.HQty AS 数量,
    a.HSupName AS 供应商,
    a.HPalletBillNo AS 组托单号,
    a.HProduceDate AS 生产日期,
    a.HSourceBillNo AS 源单单号
FROM Gy_BarCodeBill_Split a
LEFT JOIN Gy_Material b ON a.HMaterID = b.HItemID;
GO
