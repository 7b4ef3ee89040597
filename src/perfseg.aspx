<%@ Page Title="Perfis de segurança" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="perfseg.aspx.cs" Inherits="Zaltator.perfseg" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Perfis de segurança</h3>
        <p>Usuário: <select id="usuario"><option value="">Selecione</option></select></p>
        <div id="recursos" data-context="ZALTATOR"></div>
        <asp:Button ID="Button4" runat="server" Text="Salvar" OnClientClick="salvarpermis(); return false;" />
    </form>
    <script src="perfseg.js"></script>
</asp:Content>
