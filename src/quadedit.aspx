<%@ Page Title="Quadrote" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="quadedit.aspx.cs" Inherits="Zaltator.quadedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Quadrote</h3>
        <div id="editform" data-tabela="ZZALTATOR405" data-chave="ID" data-coligada="1" data-lista="quadrotes.aspx">
            <input type="hidden" id="TIPO" class="campo" value="Q" />
            <p>Código: <input type="text" id="CODIGO" class="campo" maxlength="20" /></p>
            <p>Descrição: <input type="text" id="DESCRICAO" class="campo" maxlength="60" size="50" /></p>
            <input type="button" value="Gravar" onclick="gravar()" />
            <a href="quadrotes.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>
