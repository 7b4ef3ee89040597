<%@ Page Title="Equipamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="eqpedit.aspx.cs" Inherits="Zaltator.eqpedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Equipamento</h3>
        <div id="editform" data-tabela="KEQUIPAMENTO" data-chave="CODEQUIPAMENTO" data-coligada="1" data-lista="eqp.aspx">
            <p>Código: <input type="text" id="CODEQUIPAMENTO" class="campo" maxlength="20" /></p>
            <p>Descrição: <input type="text" id="DSCEQUIPAMENTO" class="campo" maxlength="60" size="50" /></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <input type="button" value="Excluir" onclick="excluir()" />
            <a href="eqp.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>
