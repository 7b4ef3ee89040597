<%@ Page Title="Fornecedores" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="listacfo2.aspx.cs" Inherits="Zaltator.listacfo2" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Fornecedores</h3>
        <p><input type="button" value="Novo" onclick="location.href = 'customedit.aspx?id=-1'" /></p>
        <table id="lista" class="table" data-sql="listacfo2" data-edit="customedit.aspx">
            <thead><tr><th>Código</th><th>Nome</th></tr></thead><tbody></tbody>
        </table>
    </form>
    <script src="editform.js"></script>
</asp:Content>
