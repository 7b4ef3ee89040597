<%@ Page Title="Contratos de câmbio por vencimento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cntvar.aspx.cs" Inherits="Zaltator.cntvar" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Contratos de câmbio por vencimento <asp:Label ID="lbl" runat="server" /></h3>
        <p><asp:Button ID="btnbuscacustomer" runat="server" Text="Atualizar" />
            <asp:Button ID="Button1" runat="server" Text="Novo contrato" OnClientClick="location.href='cntedit.aspx?id=-1'; return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Número"><ItemTemplate><a href='cntedit.aspx?id=<%# Eval("IDCNTCAMBIO") %>'><%# Eval("NUMERO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TIPOCNT" HeaderText="Tipo" />
                <asp:BoundField DataField="DATAVENCIMENTO" HeaderText="Vencimento" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="DIAS" HeaderText="Dias a vencer" />
                <asp:BoundField DataField="CODMOEDA" HeaderText="Moeda" />
                <asp:BoundField DataField="VALOR" HeaderText="Valor" DataFormatString="{0:n2}" />
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDCNTCAMBIO, NUMERO, TIPOCNT, DATAVENCIMENTO, DATEDIFF(DAY, GETDATE(), DATAVENCIMENTO) DIAS, CODMOEDA, VALOR, DESCRICAO FROM ZCNTCAMBIO(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY DATAVENCIMENTO">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
