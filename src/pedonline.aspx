<%@ Page Title="Pedido online" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="pedonline.aspx.cs" Inherits="Zaltator.pedonline" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divview" runat="server">
            <h3><asp:Label ID="Label1" runat="server" Text="Blocos disponíveis para pedido online" /></h3>
            <p>Status:
                <asp:DropDownList ID="ddstatus" runat="server" DataSourceID="dsStatus" DataTextField="DESCRICAO" DataValueField="IDSTATUS" AutoPostBack="true" />
                <a id="Button2" runat="server" href="pedonline.aspx">Atualizar</a>
                <a id="A1" runat="server" href="blocopedreira.aspx">Blocos da pedreira</a>
                <a id="Button7" runat="server" href="consultabloco.aspx">Consulta bloco</a></p>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                <Columns>
                    <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                    <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                    <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                    <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp. líq." />
                    <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt. líq." />
                    <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Larg. líq." />
                    <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3 líq." ItemStyle-CssClass="m3" />
                    <asp:BoundField DataField="STATUSBLOCO" HeaderText="Status" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.IDLOTE, A.NUMBLORIGEM, REPLACE(A.DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, A.COMPRIMENTOLIQUIDO, A.ALTURALIQUIDA, A.ESPESSURALIQUIDA, A.QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) WHERE IDSTATUS=T.IDSTATUS) STATUSBLOCO FROM ZLOTEPRDCOMPL A(NOLOCK) JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=A.IDLOTE AND T.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODCOLIGADA = @codcoligada AND A.DESCRICAOLOTE LIKE 'BLOCO%' AND T.IDSTATUS = @idstatus AND EXISTS (SELECT 1 FROM TLOTEPRDLOC L(NOLOCK) WHERE L.IDLOTE=A.IDLOTE AND L.CODCOLIGADA=A.CODCOLIGADA AND L.SALDOFISICO2 > 0) ORDER BY A.DESCRICAOLOTE, A.NUMBLORIGEM">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
                <asp:ControlParameter Name="idstatus" ControlID="ddstatus" PropertyName="SelectedValue" Type="Int32" DefaultValue="1" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsStatus" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDSTATUS, DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) ORDER BY IDSTATUS" />
    </form>
    <script>
        // faixa1..3 (ZPARAMETROS) chegam do servidor: m3 a partir de cada faixa muda a cor da linha
        $(function () {
            $('#GridView1 tbody tr').each(function () {
                var m3 = parseFloat($(this).find('td.m3').text());
                $(this).css('background-color', m3 >= faixa3 ? '#b7e4b0' : m3 >= faixa2 ? '#fff1a8' : m3 >= faixa1 ? '#ffd29a' : '#f5b5b5');
            });
            $('.table').DataTable({ fixedHeader: true, paginate: false });
        });
    </script>
</asp:Content>
