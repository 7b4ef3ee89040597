<%@ Page Title="Etiquetas" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="labels001.aspx.cs" Inherits="Zaltator.labels001" %>
<%@ Register Assembly="Zaltator" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <rsweb:ReportViewer ID="ReportViewer1" runat="server" DataSourceID="SqlDataSource1" EmptyDataText="Nenhuma chapa para este bloco." />
        <asp:ObjectDataSource ID="ObjectDataSource1" runat="server" />
        <asp:ObjectDataSource ID="ObjectDataSource2" runat="server" />
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT RGLOTE CHAPA, REPLACE(DESCRICAOLOTE,'CHAPA ','') MATERIAL, NUMBLORIGEM BLOCO, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=ZLOTEPRDCOMPL.CODCLASSIFICACAO) QUALIDADE, COMPRIMENTOLIQUIDO COMPRIMENTO, ALTURALIQUIDA ALTURA, ESPESSURALIQUIDA ESPESSURA, QUANTIDADELIQUIDA M2 FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND NUMBLORIGEM=@BLOCO AND DESCRICAOLOTE NOT LIKE 'BLOCO%' ORDER BY RGLOTE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:QueryStringParameter Name="BLOCO" QueryStringField="bloco" DefaultValue="" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
