<%@ Page Title="Custo das chapas" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="detcostslabs.aspx.cs" Inherits="Zaltator.detcostslabs" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Chapas do bloco <%: Request.QueryString["bloco"] %> - ordem <%: Request.QueryString["ordem"] %></h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="RGLOTE" HeaderText="Chapa" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Descrição" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp." />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt." />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="CUSTOPRODUCAO" HeaderText="Custo por M2" DataFormatString="{0:N2}" />
                <asp:BoundField DataField="CUSTO" HeaderText="Custo" DataFormatString="{0:N2}" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT RGLOTE, DESCRICAOLOTE, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, QUANTIDADELIQUIDA, CUSTOPRODUCAO, CUSTOPRODUCAO*QUANTIDADELIQUIDA CUSTO FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=@ordem AND NUMBLORIGEM=@bloco AND DESCRICAOLOTE LIKE 'CHAPA%' AND CODCOLIGADA=@codcoligada ORDER BY RGLOTE">
            <SelectParameters>
                <asp:QueryStringParameter Name="ordem" QueryStringField="ordem" DefaultValue="" ConvertEmptyStringToNull="false" />
                <asp:QueryStringParameter Name="bloco" QueryStringField="bloco" DefaultValue="" ConvertEmptyStringToNull="false" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
