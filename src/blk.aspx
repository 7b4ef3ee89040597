<%@ Page Title="SPED Bloco K" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="blk.aspx.cs" Inherits="Zaltator.blk" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">SPED Fiscal - Bloco K <asp:Label ID="lbl" runat="server" /></h3>
        <p>Data inicial: <asp:TextBox ID="dtinicial" runat="server" Width="90" placeholder="dd/mm/aaaa" />
            Data final: <asp:TextBox ID="dtfinal" runat="server" Width="90" placeholder="dd/mm/aaaa" />
            <asp:Button ID="btndf" runat="server" Text="Gerar arquivo" OnClick="gerark" /></p>
    </form>
</asp:Content>
