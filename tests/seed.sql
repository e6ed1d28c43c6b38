INSERT INTO Users VALUES ('admin', '管理员');
INSERT INTO UserRight (UserID, RightID) VALUES ('admin','MasterPlanNew'),('admin','MasterPlanModify'),('admin','MasterPlanDelete'),('admin','MasterPlanPost'),('admin','MasterPlanPrint'),('admin','MasterPlanImport'),('admin','MasterPlanExport'),('admin','MasterPlanComplete'),('admin','MasterPlanShowPurPrice'),('admin','AllowEditBillBuildDate'),('admin','MasterPlanToPurchase');
INSERT INTO Color VALUES ('01','黑色'),('02','白色');
INSERT INTO Size VALUES ('A',1,'S'),('A',2,'M'),('A',3,'L'),('A',4,'XL');
INSERT INTO Supply VALUES ('GY01','华纺','华纺服装有限公司');
INSERT INTO Goods VALUES ('G001','男式衬衫','衬衫','修身','A','GY01',199,120),('G002','女式长裤','长裤','直筒','A','GY01',259,150);
INSERT INTO Barcode VALUES ('6900010101','G001','01','',1),('6900010102','G001','01','',2),('6900020201','G002','02','',1);
INSERT INTO Plan VALUES ('P001','G001',35,60);
