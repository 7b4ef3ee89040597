<%@ Page Title="Clientes do exterior" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="customers.aspx.cs" Inherits="Zaltator.customers" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Clientes do exterior</h3>
        <p>Nome: <input type="text" name="input_nome" id="input_nome" /> País: <input type="text" name="input_pais" id="input_pais" />
            Cidade: <input type="text" name="input_cidade" id="input_cidade" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnbuscacustomer_Click" />
            <input type="button" value="Novo cliente" onclick="location.href = 'customedit.aspx?id=-1'" />
            <a href="listacfo.aspx">Clientes</a> | <a href="listacfo2.aspx">Fornecedores</a></p>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:GridView ID="GridView1" runat="server" DataSourceID="connection34" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                    <Columns>
                        <asp:TemplateField HeaderText="Código"><ItemTemplate><a href="customedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("CODCFO").ToString()) %>"><%# Eval("CODCFO") %></a></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="NOME" HeaderText="Nome" />
                        <asp:BoundField DataField="TELEFONE" HeaderText="Telefone" />
                        <asp:BoundField DataField="EMAIL" HeaderText="E-mail" />
                        <asp:BoundField DataField="RUA" HeaderText="Rua" />
                        <asp:BoundField DataField="NUMERO" HeaderText="Número" />
                        <asp:BoundField DataField="CEP" HeaderText="CEP" />
                        <asp:BoundField DataField="CIDADE" HeaderText="Cidade" />
                        <asp:BoundField DataField="PAIS" HeaderText="País" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="connection34" runat="server"
            SelectCommand="SELECT CODCFO, NOME, TELEFONE, EMAIL, RUA, NUMERO, CEP, CIDADE, PAIS FROM FCFO(NOLOCK) WHERE PAIS NOT LIKE '%BRASIL%' AND ATIVO=1 ORDER BY NOME">
            <SelectParameters></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
