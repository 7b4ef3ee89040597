<%@ Page Title="Configurações" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="configpage.aspx.cs" Inherits="Zaltator.configpage" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Configurações de e-mail</h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsConfig" DefaultMode="Edit" OnItemUpdating="FormView1_ItemUpdating">
            <EditItemTemplate>
                <p>Nome: <asp:TextBox ID="NOME" runat="server" Text='<%# Bind("NOME") %>' /></p>
                <p>E-mail: <asp:TextBox ID="USERMAIL" runat="server" Text='<%# Bind("USERMAIL") %>' /></p>
                <p>Servidor SMTP: <asp:TextBox ID="SMTP" runat="server" Text='<%# Bind("SMTP") %>' /></p>
                <p>Porta: <asp:TextBox ID="PORTA" runat="server" Text='<%# Bind("PORTA") %>' /></p>
                <p>SSL: <asp:TextBox ID="SSL" runat="server" Text='<%# Bind("SSL") %>' /></p>
                <asp:Button ID="btnsalvar" runat="server" Text="Salvar" CommandName="Update" />
            </EditItemTemplate>
        </asp:FormView>
        <asp:SqlDataSource ID="dsConfig" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT NOME, USERMAIL, SMTP, PORTA, SSL FROM ZMAILPARAMS(NOLOCK)"
            UpdateCommand="UPDATE ZMAILPARAMS SET NOME=@NOME, USERMAIL=@USERMAIL, SMTP=@SMTP, PORTA=@PORTA, SSL=@SSL" />
    </form>
</asp:Content>
