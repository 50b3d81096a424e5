CREATE TABLE "Department" (
    "Id" serial PRIMARY KEY,
    "Name" text,
    "ParentDepartmentId" integer,
    "OrderNumber" integer NOT NULL,
    "IsValid" boolean NOT NULL,
    "IsFake" boolean NOT NULL
);

CREATE TABLE "ProductDefinition" (
    "Id" serial PRIMARY KEY,
    "Name" text,
    "Code" text,
    "Explanation" text,
    "Price" numeric(18,2) NOT NULL,
    "OldPrice" numeric(18,2),
    "Amount" integer NOT NULL,
    "TaxRate" numeric(18,2),
    "Isvalid" boolean NOT NULL
);

CREATE TABLE "Product" (
    "Id" serial PRIMARY KEY,
    "ProductDefinitoinId" integer NOT NULL REFERENCES "ProductDefinition" ("Id"),
    "Barcode" text,
    "Price" numeric(18,2) NOT NULL,
    "OldPrice" numeric(18,2),
    "Stock" integer NOT NULL,
    "IsValid" boolean NOT NULL
);

CREATE TABLE "ProductDefinitionDepartment" (
    "Id" serial PRIMARY KEY,
    "ProductDefinitionId" integer NOT NULL REFERENCES "ProductDefinition" ("Id"),
    "DepartmentId" integer NOT NULL REFERENCES "Department" ("Id")
);

CREATE TABLE "ProductDefinitionImage" (
    "Id" serial PRIMARY KEY,
    "ProductDefinitionId" integer NOT NULL REFERENCES "ProductDefinition" ("Id"),
    "Path" text,
    "OrderNumber" integer NOT NULL
);

CREATE TABLE "Contact" (
    "Id" serial PRIMARY KEY,
    "Name" text,
    "Surname" text,
    "Email" text,
    "Password" text,
    "Sex" text,
    "Phone" text,
    "MobilePhone" text,
    "BirthDate" text,
    "IsValid" boolean NOT NULL,
    "UniqueId" uuid NOT NULL
);

CREATE TABLE "City" (
    "Id" serial PRIMARY KEY,
    "Name" text
);

CREATE TABLE "Town" (
    "Id" serial PRIMARY KEY,
    "CityId" integer NOT NULL,
    "Name" text
);

CREATE TABLE "ContactAddress" (
    "Id" serial PRIMARY KEY,
    "ContactId" integer NOT NULL,
    "CountryId" integer NOT NULL,
    "CityId" integer NOT NULL,
    "TownId" integer,
    "Adress" text,
    "IsValid" boolean NOT NULL
);

CREATE TABLE "SaleDelivery" (
    "Id" serial PRIMARY KEY,
    "Name" text,
    "Address" text,
    "CountryId" integer NOT NULL,
    "CityId" integer NOT NULL REFERENCES "City" ("Id"),
    "TownId" integer NOT NULL REFERENCES "Town" ("Id"),
    "PostCode" text
);

CREATE TABLE "SaleInvoiceAddress" (
    "Id" serial PRIMARY KEY,
    "Name" text,
    "Address" text,
    "CountryId" integer NOT NULL,
    "CityId" integer NOT NULL REFERENCES "City" ("Id"),
    "TownId" integer NOT NULL REFERENCES "Town" ("Id"),
    "PostCode" text
);

CREATE TABLE "Sale" (
    "Id" serial PRIMARY KEY,
    "ContactId" integer NOT NULL REFERENCES "Contact" ("Id"),
    "BasketId" integer NOT NULL,
    "Amount" numeric(18,2) NOT NULL,
    "PaymentType" text,
    "SaleDeliveryId" integer NOT NULL REFERENCES "SaleDelivery" ("Id"),
    "SaleInvoiceId" integer NOT NULL REFERENCES "SaleInvoiceAddress" ("Id"),
    "CreatedDate" timestamp NOT NULL,
    "IsValid" boolean NOT NULL
);

CREATE TABLE "SaleDetail" (
    "Id" serial PRIMARY KEY,
    "SaleId" integer NOT NULL REFERENCES "Sale" ("Id"),
    "ProductId" integer NOT NULL REFERENCES "Product" ("Id"),
    "Price" numeric(18,2) NOT NULL,
    "Quantity" integer NOT NULL,
    "Amount" numeric(18,2) NOT NULL,
    "StockOk" boolean NOT NULL,
    "BillOk" boolean NOT NULL,
    "CargoOk" boolean NOT NULL,
    "CargoCancel" boolean NOT NULL,
    "BillCancel" boolean NOT NULL,
    "StockCancel" boolean NOT NULL,
    "IsValid" boolean NOT NULL
);

CREATE TABLE "SalePayment" (
    "Id" serial PRIMARY KEY,
    "SaleId" integer NOT NULL REFERENCES "Sale" ("Id"),
    "Amount" numeric(18,2) NOT NULL,
    "CardOwnerName" text,
    "CreditCardNo" text,
    "Cvv" text,
    "ExpireDate" text,
    "Hostlogkey" text,
    "AuthCode" text,
    "IsRefund" boolean NOT NULL
);

CREATE TABLE "Basket" (
    "Id" serial PRIMARY KEY,
    "ContactId" integer,
    "Amount" numeric(18,2) NOT NULL,
    "SessionGuid" text,
    "IsOrder" boolean NOT NULL,
    "IsValid" boolean NOT NULL
);

CREATE TABLE "BasketDetail" (
    "Id" serial PRIMARY KEY,
    "BasketId" integer NOT NULL REFERENCES "Basket" ("Id"),
    "ProductId" integer NOT NULL,
    "Price" numeric(18,2) NOT NULL,
    "Quantity" integer NOT NULL
);

CREATE TABLE "Log_Exception" (
    "Id" serial PRIMARY KEY,
    "Title" text,
    "InnerException" text,
    "Message" text,
    "Source" text,
    "StackTrace" text
);

CREATE TABLE "ContentType" (
    "Id" serial PRIMARY KEY,
    "TypeCode" text,
    "TypeName" text
);
