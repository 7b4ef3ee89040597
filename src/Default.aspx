<%@ Page Title="ZaltaTor" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="_Default" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <% if (Request.QueryString["param"] == "denied") { %>
    <p id="denied" style="color:red">Usuário sem permissão para acessar esta página.</p>
    <% } %>
    <h2>Bem-vindo ao ZaltaTor</h2>
    <p>Coligada <%= Session["codcoligada"] %>, filial <%= Session["codfilial"] %>.</p>
</asp:Content>
