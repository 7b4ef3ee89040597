<%@ Page Title="Detalhe de custo" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="detcost.aspx.cs" Inherits="Zaltator.detcost" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><%: Request.QueryString["material"] %> - <%: Request.QueryString["mes"] %>/<%: Request.QueryString["ano"] %></h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsDetalhe" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="CODORDEM" HeaderText="Ordem" />
                <asp:TemplateField HeaderText="Bloco"><ItemTemplate><a href='detcostslabs.aspx?ordem=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>&bloco=<%# HttpUtility.UrlEncode(Eval("BLOCO").ToString()) %>'><%# Eval("BLOCO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="M3" HeaderText="M3" />
                <asp:BoundField DataField="QTDCHAPAS" HeaderText="Chapas" />
                <asp:BoundField DataField="M2" HeaderText="M2" />
                <asp:BoundField DataField="CUSTO" HeaderText="Custo do bloco" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="CUSTOM2" HeaderText="Custo por M2" DataFormatString="{0:N2}" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsDetalhe" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODORDEM, BLOCO, M3, QTDCHAPAS, M2, CUSTO, CUSTO/NULLIF(M2,0) CUSTOM2 FROM VWCUSTOSERRARIA002 WHERE ANO=@ano AND MES=@mes AND MATERIAL=@material AND CODCOLIGADA=@codcoligada ORDER BY CODORDEM, BLOCO">
            <SelectParameters>
                <asp:QueryStringParameter Name="ano" QueryStringField="ano" DefaultValue="0" />
                <asp:QueryStringParameter Name="mes" QueryStringField="mes" DefaultValue="0" />
                <asp:QueryStringParameter Name="material" QueryStringField="material" DefaultValue="" ConvertEmptyStringToNull="false" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
