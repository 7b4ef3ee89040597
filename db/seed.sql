-- The plainest rows the app needs to start (T-SQL; loaded through stubs/sqlserver after schema.sql).
-- User mestre, password 'zaltator': SENHA holds the Base64 of its UTF-8 bytes (the app's SRMSCriptografia encoding).

INSERT INTO GCOLIGADA (CODCOLIGADA, NOMEFANTASIA, NOME) VALUES (1, 'ZALTATOR', 'Zaltator Marmores e Granitos Ltda');
INSERT INTO GCOLIGADA (CODCOLIGADA, NOMEFANTASIA, NOME) VALUES (2, 'ZALTATOR II', 'Zaltator II Marmores e Granitos Ltda');
INSERT INTO GFILIAL (CODCOLIGADA, CODFILIAL, NOMEFANTASIA, NOME) VALUES (1, 1, 'MATRIZ', 'Zaltator Matriz');
INSERT INTO GFILIAL (CODCOLIGADA, CODFILIAL, NOMEFANTASIA, NOME) VALUES (2, 1, 'MATRIZ', 'Zaltator II Matriz');

INSERT INTO GUSUARIO (CODUSUARIO, NOME, SENHA, STATUS, ULTIMACOLIGADA) VALUES ('mestre', 'Mestre', 'emFsdGF0b3I=', 1, 1);
INSERT INTO GPERMIS (CODUSUARIO, CODCOLIGADA, SUPERVISOR) VALUES ('mestre', 1, 1);
INSERT INTO GPERMIS (CODUSUARIO, CODCOLIGADA, SUPERVISOR) VALUES ('mestre', 2, 1);

INSERT INTO GAUTOINC (CODCOLIGADA, CODSISTEMA, CODAUTOINC, VALAUTOINC) VALUES (1, 'T', 'IDLOTEPRD', 0);
INSERT INTO GAUTOINC (CODCOLIGADA, CODSISTEMA, CODAUTOINC, VALAUTOINC) VALUES (2, 'T', 'IDLOTEPRD', 0);

INSERT INTO KLOCALESTOQUE (CODCOLIGADA, CODFILIAL, CODLOCAL, NOME, TIPOLOCAL) VALUES (1, 1, '01', 'ALMOXARIFADO', 'A');
INSERT INTO KLOCALESTOQUE (CODCOLIGADA, CODFILIAL, CODLOCAL, NOME, TIPOLOCAL) VALUES (2, 1, '01', 'ALMOXARIFADO', 'A');
INSERT INTO KPARAMETROSFACTOR (CODCOLIGADA, CODFILIAL, CODTMVENTRADA, CODTMVSAIDA, CODTMVENTRADASUBP) VALUES (1, 1, '1.1.01', '1.2.01', '1.1.02');
INSERT INTO KPARAMETROSFACTOR (CODCOLIGADA, CODFILIAL, CODTMVENTRADA, CODTMVSAIDA, CODTMVENTRADASUBP) VALUES (2, 1, '1.1.01', '1.2.01', '1.1.02');

-- mestre may open every page and use every resource (Security.CheckUserPage / CheckRecurso).
INSERT INTO ZZALTATORPERMIS (RECURSO, CODUSUARIO, DATA, CONTEXTO) SELECT RECURSO, 'mestre', GETDATE(), '1' FROM (VALUES
    ('RegistraCustoAcabado.aspx'), ('SerradaEdit.aspx'), ('aptbnfprd.aspx'), ('baixares.aspx'), ('benef.aspx'), ('benefop.aspx'),
    ('benefopedit.aspx'), ('benerep.aspx'), ('blk.aspx'), ('blockqueue.aspx'), ('blocks.aspx'), ('blocopedreira.aspx'),
    ('bundlecreate.aspx'), ('bundledef.aspx'), ('bundledet.aspx'), ('bundleprod.aspx'), ('bundles.aspx'), ('cargame.aspx'),
    ('cargamedet.aspx'), ('cargami.aspx'), ('cargamont.aspx'), ('cargarom.aspx'), ('cbgenerate.aspx'), ('cbsinteticslabs.aspx'),
    ('classedit.aspx'), ('classifica.aspx'), ('clientes.aspx'), ('cnt.aspx'), ('cntedit.aspx'), ('cntvar.aspx'),
    ('configpage.aspx'), ('consultabloco.aspx'), ('context.aspx'), ('costap1.aspx'), ('costap2.aspx'), ('costap3.aspx'),
    ('customedit.aspx'), ('customers.aspx'), ('cvtr.aspx'), ('cvtredit.aspx'), ('defpage.aspx'), ('detcost.aspx'),
    ('detcostslabs.aspx'), ('detmovprd.aspx'), ('droplotes.aspx'), ('eletrload.aspx'), ('eletrobundle.aspx'), ('eqp.aspx'),
    ('eqpedit.aspx'), ('fichaedit.aspx'), ('geralabel001.aspx'), ('inblockapp.aspx'), ('indtiles.aspx'), ('indtilesedit.aspx'),
    ('invblock.aspx'), ('invblockdet.aspx'), ('itmcargame.aspx'), ('katividade.aspx'), ('katvedit.aspx'), ('kcompedit.aspx'),
    ('labels001.aspx'), ('linetempedit.aspx'), ('lismovblock.aspx'), ('listacfo.aspx'), ('listacfo2.aspx'), ('listadef.aspx'),
    ('listaeng.aspx'), ('listaficha.aspx'), ('listafrentes.aspx'), ('listaloc.aspx'), ('listaloccavaletes.aspx'), ('listaocor.aspx'),
    ('listapar.aspx'), ('listaprod.aspx'), ('listatrat.aspx'), ('listcav.aspx'), ('listccusto.aspx'), ('listdep.aspx'),
    ('listlotesmov.aspx'), ('listmaoobra.aspx'), ('listmat.aspx'), ('listmatrecortados.aspx'), ('listp.aspx'), ('listprod.aspx'),
    ('listprodficha.aspx'), ('listqual.aspx'), ('listslabs.aspx'), ('liststatus.aspx'), ('liststrips.aspx'), ('listtear.aspx'),
    ('localiza.aspx'), ('localizaedit.aspx'), ('loteedit.aspx'), ('loteeditbloco.aspx'), ('maoobra.aspx'), ('maoobraedit.aspx'),
    ('movedit.aspx'), ('moveditfat.aspx'), ('movestoque.aspx'), ('newlotes.aspx'), ('oprepasse.aspx'), ('opslab2.aspx'),
    ('opslabs2edit.aspx'), ('orderblock.aspx'), ('orderblockdet.aspx'), ('orderedit.aspx'), ('ordermi.aspx'), ('ordermiedit.aspx'),
    ('parecertec.aspx'), ('pedonline.aspx'), ('perfseg.aspx'), ('perfsegcli.aspx'), ('postos.aspx'), ('postosedit.aspx'),
    ('pranchaedit.aspx'), ('pranchas.aspx'), ('prodedit.aspx'), ('prodsub.aspx'), ('quadedit.aspx'), ('quadrotes.aspx'),
    ('rep001.aspx'), ('repasseedit.aspx'), ('replblocks.aspx'), ('serradalabel.aspx'), ('singledit.aspx'), ('slabs.aspx'),
    ('slabs2.aspx'), ('stripgenerate.aspx'), ('strips.aspx'), ('stripsedit.aspx'), ('tablecost.aspx'), ('tablecostedit.aspx'),
    ('tiles.aspx'), ('tloc.aspx'), ('tracker.aspx'), ('trackship.aspx'), ('upbundles.aspx'), ('userinvent.aspx'),
    ('vincdef.aspx'), ('vincdocpos.aspx'), ('baixachapas'), ('multiblocos'), ('multichapas'), ('delfotocarga'),
    ('delfotobloco'), ('delprancha')
) AS R (RECURSO);

INSERT INTO ZMAILPARAMS (NOME, USERMAIL, PASSWORD, SMTP, PORTA, SSL) VALUES ('ZaltaTor', 'zaltator@localhost', 'emFsdGF0b3I=', '127.0.0.1', 25, 0);

-- A second user, with no page or resource of its own (password 'operador').
INSERT INTO GUSUARIO (CODUSUARIO, NOME, SENHA, STATUS, ULTIMACOLIGADA) VALUES ('operador', 'Operador', 'b3BlcmFkb3I=', 1, 1);
INSERT INTO GPERMIS (CODUSUARIO, CODCOLIGADA, SUPERVISOR) VALUES ('operador', 1, 0);
