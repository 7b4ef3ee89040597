<%@ Page Title="Mão de obra" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="maoobraedit.aspx.cs" Inherits="Zaltator.maoobraedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Mão de obra</h3>
        <div id="editform" data-tabela="KMAOOBRA" data-chave="CODMO" data-coligada="1" data-lista="maoobra.aspx">
            <p>Código: <input type="text" id="CODMO" class="campo" maxlength="20" /></p>
            <p>Nome: <input type="text" id="NOMEFUNC" class="campo" maxlength="60" size="50" /></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <input type="button" value="Excluir" onclick="excluir()" />
            <a href="maoobra.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>
