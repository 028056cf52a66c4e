-- What the list of supplier invoices reads of tables other areas create (applied after them, in
-- name order): the IBGE code of the supplier's municipality.
ALTER TABLE [Municipio] ADD [CodigoIBGE] nvarchar(7) NULL
GO
