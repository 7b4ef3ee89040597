<%@ Page Title="Custo por período" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="costap3.aspx.cs" Inherits="Zaltator.costap3" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Serradas concluídas em <%: Request.QueryString["mes"] %>/<%: Request.QueryString["ano"] %></h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsOrdens" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Ordem"><ItemTemplate><a target="_blank" href='SerradaEdit.aspx?order=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>'><%# Eval("CODORDEM") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="BLOCOS" HeaderText="Blocos" />
                <asp:BoundField DataField="M3" HeaderText="M3" />
                <asp:BoundField DataField="QTDCHAPAS" HeaderText="Chapas" />
                <asp:BoundField DataField="M2" HeaderText="M2" />
                <asp:BoundField DataField="CUSTO" HeaderText="Custo dos blocos" DataFormatString="{0:N2}" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsOrdens" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODORDEM, COUNT(UNIDADES) BLOCOS, SUM(M3) M3, SUM(QTDCHAPAS) QTDCHAPAS, SUM(M2) M2, SUM(CUSTO) CUSTO FROM VWCUSTOSERRARIA002 WHERE ANO=@ano AND MES=@mes AND CODCOLIGADA=@codcoligada GROUP BY CODORDEM ORDER BY CODORDEM">
            <SelectParameters>
                <asp:QueryStringParameter Name="ano" QueryStringField="ano" DefaultValue="0" />
                <asp:QueryStringParameter Name="mes" QueryStringField="mes" DefaultValue="0" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
