<%@ Page Title="Produto" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="prodedit.aspx.cs" Inherits="Zaltator.prodedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Produto <%: Request.QueryString["id"] %></h3>
        <div id="editform" data-tabela="TPRD" data-chave="IDPRD" data-coligada="1" data-lista="listaprod.aspx">
            <p>Código: <input type="text" id="CODIGOPRD" class="campo" maxlength="30" /> Nome: <input type="text" id="NOMEFANTASIA" class="campo" maxlength="100" size="50" /></p>
            <p>Unidade: <input type="text" id="CODUNDCONTROLE" class="campo" maxlength="5" size="5" /> Material: <input type="text" id="CODTB4FAT" class="campo" maxlength="10" size="10" />
                Espessura: <input type="number" id="ESPESSURA" class="campo" step="0.001" />
                Situação: <select id="INATIVO" class="campo"><option value="0">Ativo</option><option value="1">Inativo</option></select></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <a href="listaprod.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>
