create table customers (custid int, firstname varchar(50), lastname varchar(50), city varchar(50), lastupdate datetime default (getdate()));
insert into customers (custid, firstname, lastname, city) values (1, 'John', 'Smith', 'Boston');
insert into customers (custid, firstname, lastname, city) values (2, 'Jon', 'Smith', 'Boston');
insert into customers (custid, firstname, lastname, city) values (3, 'Mary', 'Jones', 'Denver');
insert into customers (custid, firstname, lastname, city) values (4, 'Marie', 'Jones', 'Denver');
insert into customers (custid, firstname, lastname, city) values (5, 'Peter', 'Brown', 'Austin');
