-- The tables of the maintenance page, and a few rows to try it with.
CREATE TABLE Category (
    CategoryID serial PRIMARY KEY,
    CategoryName varchar(100) NOT NULL,
    ParentCategoryID int REFERENCES Category
);

CREATE TABLE Project (
    ProjectID serial PRIMARY KEY,
    ProjectName varchar(200) NOT NULL,
    Status varchar(50) NOT NULL
);

CREATE TABLE ProjectRecommended (
    ProjectRecommendedID serial PRIMARY KEY,
    ProjectID int NOT NULL REFERENCES Project,
    RecommendCategory varchar(50) NOT NULL,
    ProjectCategoryID int REFERENCES Category,
    CreatedBy varchar(100),
    CreatedTime timestamp NOT NULL
);

CREATE TABLE OperationalTransaction (
    OperationalTransactionID serial PRIMARY KEY,
    LoginName varchar(100),
    OperationType varchar(50) NOT NULL,
    OperationDescription text,
    OperationResult varchar(50),
    CreatedBy varchar(100),
    CreateTime timestamp NOT NULL
);

INSERT INTO Category (CategoryName, ParentCategoryID) VALUES ('科技', NULL), ('影视&amp;音乐', NULL), ('智能硬件', 1);

INSERT INTO Project (ProjectName, Status) VALUES
    ('星空投影灯', 'Succeed'),
    ('独立纪录片《归乡》', 'Succeed'),
    ('O''Neil的民谣专辑', 'Succeed'),
    ('便携咖啡机', 'Funding'),
    ('儿童编程机器人', 'Funding'),
    ('手作陶瓷茶具', 'Failed');
