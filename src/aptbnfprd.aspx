<%@ Page Title="Apontamentos de beneficiamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="aptbnfprd.aspx.cs" Inherits="Zaltator.aptbnfprd" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Apontamentos de beneficiamento - produção</h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsTear" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="Id" />
                <asp:TemplateField HeaderText="Bloco"><ItemTemplate><a href='benefopedit.aspx?order=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>&bloco=<%# HttpUtility.UrlEncode(Eval("BLOCO").ToString()) %>'><%# Eval("BLOCO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="POLITRIZ" HeaderText="Politriz" />
                <asp:BoundField DataField="ESTAGIO" HeaderText="Estágio" />
                <asp:BoundField DataField="CHAPAS" HeaderText="Chapas" />
                <asp:BoundField DataField="M2" HeaderText="M2" />
                <asp:BoundField DataField="DTHRINI" HeaderText="Início" />
                <asp:BoundField DataField="DTHRFIM" HeaderText="Fim" />
                <asp:BoundField DataField="RECCREATEDBY" HeaderText="Usuário" />
                <asp:BoundField DataField="RECCREATEDON" HeaderText="Data" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsTear" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 500 Z.ID, Z.CODORDEM, Z.BLOCO, COALESCE(E.DSCEQUIPAMENTO, Z.CODEQUIPAMENTO) POLITRIZ, COALESCE(T.DESCRICAO, Z.ESTAGIODESTINO) ESTAGIO, Z.CHAPAS, (SELECT SUM(L.QUANTIDADE2) FROM TITMLOTEPRD L(NOLOCK) JOIN ZPRODMOV P(NOLOCK) ON P.IDMOV=L.IDMOV AND P.CODCOLIGADA=L.CODCOLIGADA WHERE P.IDBENEF=Z.ID AND P.TIPO='E') M2, Z.DTHRINI, Z.DTHRFIM, Z.RECCREATEDBY, Z.RECCREATEDON FROM ZZALTATOR404 Z(NOLOCK) LEFT JOIN KEQUIPAMENTO E(NOLOCK) ON E.CODEQUIPAMENTO=Z.CODEQUIPAMENTO AND E.CODCOLIGADA=Z.CODCOLIGADA LEFT JOIN TTB3 T(NOLOCK) ON T.CODTB3FAT=Z.ESTAGIODESTINO AND T.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODCOLIGADA=@CODCOLIGADA ORDER BY Z.ID DESC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
