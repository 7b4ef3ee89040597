<%@ Page Title="Cliente / fornecedor" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="customedit.aspx.cs" Inherits="Zaltator.customedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Cliente / fornecedor</h3>
        <div id="editform" data-tabela="FCFO" data-chave="CODCFO" data-coligada="1" data-lista="customers.aspx">
            <p>Código: <input type="text" id="CODCFO" class="campo" maxlength="25" /> Tipo: <select id="PAGREC" class="campo"><option value="1">Cliente</option><option value="2">Fornecedor</option><option value="3">Ambos</option></select>
                Ativo: <select id="ATIVO" class="campo"><option value="1">Sim</option><option value="0">Não</option></select></p>
            <p>Nome: <input type="text" id="NOME" class="campo" maxlength="100" size="50" /> Nome fantasia: <input type="text" id="NOMEFANTASIA" class="campo" maxlength="60" /></p>
            <p>CNPJ: <input type="text" id="CGCCFO" class="campo" maxlength="20" /> Telefone: <input type="text" id="TELEFONE" class="campo" maxlength="20" /> E-mail: <input type="text" id="EMAIL" class="campo" maxlength="100" /></p>
            <p>Rua: <input type="text" id="RUA" class="campo" maxlength="100" /> Número: <input type="text" id="NUMERO" class="campo" maxlength="10" size="6" /> CEP: <input type="text" id="CEP" class="campo" maxlength="10" size="10" /></p>
            <p>Cidade: <input type="text" id="CIDADE" class="campo" maxlength="40" /> País: <input type="text" id="PAIS" class="campo" maxlength="40" /></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <input type="button" value="Excluir" onclick="excluir()" />
            <a href="customers.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>
