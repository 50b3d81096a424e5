CREATE EXTENSION IF NOT EXISTS citext;

CREATE TABLE "Department" (
    "Id" serial PRIMARY KEY,
    "Name" citext,
    "ParentDepartmentId" integer,
    "OrderNumber" integer NOT NULL,
    "IsValid" boolean NOT NULL,
    "IsFake" boolean NOT NULL
);

CREATE TABLE "ProductDefinition" (
    "Id" serial PRIMARY KEY,
    "Name" citext,
    "Code" citext,
    "Explanation" citext,
    "Price" numeric(18,2) NOT NULL,
    "OldPrice" numeric(18,2),
    "Amount" integer NOT NULL,
    "TaxRate" numeric(18,2),
    "Isvalid" boolean NOT NULL
);

CREATE TABLE "Product" (
    "Id" serial PRIMARY KEY,
    "ProductDefinitoinId" integer NOT NULL REFERENCES "ProductDefinition" ("Id"),
    "Barcode" citext,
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
    "Path" citext,
    "OrderNumber" integer NOT NULL
);

CREATE TABLE "Contact" (
    "Id" serial PRIMARY KEY,
    "Name" citext,
    "Surname" citext,
    "Email" citext,
    "Password" citext,
    "Sex" citext,
    "Phone" citext,
    "MobilePhone" citext,
    "BirthDate" citext,
    "IsValid" boolean NOT NULL,
    "UniqueId" uuid NOT NULL
);

CREATE TABLE "City" (
    "Id" serial PRIMARY KEY,
    "Name" citext
);

CREATE TABLE "Town" (
    "Id" serial PRIMARY KEY,
    "CityId" integer NOT NULL,
    "Name" citext
);

CREATE TABLE "ContactAddress" (
    "Id" serial PRIMARY KEY,
    "ContactId" integer NOT NULL,
    "CountryId" integer NOT NULL,
    "CityId" integer NOT NULL,
    "TownId" integer,
    "Adress" citext,
    "IsValid" boolean NOT NULL
);

CREATE TABLE "SaleDelivery" (
    "Id" serial PRIMARY KEY,
    "Name" citext,
    "Address" citext,
    "CountryId" integer NOT NULL,
    "CityId" integer NOT NULL REFERENCES "City" ("Id"),
    "TownId" integer NOT NULL REFERENCES "Town" ("Id"),
    "PostCode" citext
);

CREATE TABLE "SaleInvoiceAddress" (
    "Id" serial PRIMARY KEY,
    "Name" citext,
    "Address" citext,
    "CountryId" integer NOT NULL,
    "CityId" integer NOT NULL REFERENCES "City" ("Id"),
    "TownId" integer NOT NULL REFERENCES "Town" ("Id"),
    "PostCode" citext
);

CREATE TABLE "Sale" (
    "Id" serial PRIMARY KEY,
    "ContactId" integer NOT NULL REFERENCES "Contact" ("Id"),
    "BasketId" integer NOT NULL,
    "Amount" numeric(18,2) NOT NULL,
    "PaymentType" citext,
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
    "CardOwnerName" citext,
    "CreditCardNo" citext,
    "Cvv" citext,
    "ExpireDate" citext,
    "Hostlogkey" citext,
    "AuthCode" citext,
    "IsRefund" boolean NOT NULL
);

CREATE TABLE "Basket" (
    "Id" serial PRIMARY KEY,
    "ContactId" integer,
    "Amount" numeric(18,2) NOT NULL,
    "SessionGuid" citext,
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
    "Title" citext,
    "InnerException" citext,
    "Message" citext,
    "Source" citext,
    "StackTrace" citext
);

CREATE TABLE "ContentType" (
    "Id" serial PRIMARY KEY,
    "TypeCode" citext,
    "TypeName" citext
);
