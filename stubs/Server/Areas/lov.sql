-- Lists of values of the server stand-in (sync key LOV_SQLITE, Lov.cs): groups by master and group
-- type, entries (a tree by father_id). The client takes them as a database file (its lovdb) when
-- the highest group hash differs from the one it holds; a group changed gets a higher hash.
-- restrictioncode: 0 none, 101 positive only, 102 negative only, 103 zero or positive, 104 zero or
-- negative (MLOVEntryRestriction).

create table lov_groups (id integer primary key, mastertype text, grouptype text not null, hash integer not null);

create table lov_entries (
  id integer primary key,
  group_id integer not null,
  text text,
  text_it text,
  text_en text,
  text_fr text,
  text_de text,
  code text not null,
  additionalinfo text,
  restrictioncode integer,
  root_id integer,
  father_id integer,
  showsequence integer);

-- Logistics: the reasons of a stock adjustment and of a delivery received otherwise than expected.
insert into lov_groups values
  (1001, 'INVENTORY', 'INVENTORY_ADJUSTMENT', 1),
  (1002, 'RECEIVING_GOOD', 'REASON_CODE', 1);

insert into lov_entries (id, group_id, text, text_en, text_de, code, restrictioncode, showsequence) values
  (100101, 1001, 'Found in the van', 'Found in the van', 'Im Fahrzeug gefunden', 'FOUND', 101, 1),
  (100102, 1001, 'Lost or broken', 'Lost or broken', 'Verloren oder defekt', 'LOSS', 102, 2),
  (100103, 1001, 'Correction', 'Correction', 'Korrektur', 'CORR', 0, 3),
  (100201, 1002, 'Short delivery', 'Short delivery', 'Unterlieferung', 'SHORT', 102, 1),
  (100202, 1002, 'Over delivery', 'Over delivery', 'Überlieferung', 'OVER', 101, 2),
  (100203, 1002, 'Damaged in transport', 'Damaged in transport', 'Transportschaden', 'DAMAGED', 104, 3);
