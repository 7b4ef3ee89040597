<%@ Page Title="Repasse" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="repasseedit.aspx.cs" Inherits="Zaltator.repasseedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Novo repasse <a href="oprepasse.aspx">Repasses</a></h3>
        <p>Bloco: <asp:TextBox ID="tbBloco" runat="server" Width="80" /> <asp:Button ID="btnbusca" runat="server" Text="Buscar" /></p>
        <p>Motivo: <asp:DropDownList ID="codmotivo" runat="server" DataSourceID="dsMotivos" DataTextField="DSCATIVIDADE" DataValueField="CODATIVIDADE" />
            Data: <input type="date" id="datarepasse" /> Observação: <input id="observacao" size="40" />
            <input type="button" value="Registrar repasse" onclick="if ($('#datarepasse').val()) repasse($('#codmotivo').val(), $('#observacao').val(), $('#datarepasse').val()); else toastr.warning('Informe a data do repasse !');" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate>
                    <input type="checkbox" class="sel" /> <%# Eval("RGLOTE") %> <input type="hidden" class="idlote" value='<%# Eval("IDLOTE") %>' />
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="REPASSES" HeaderText="Repasses" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT IDLOTE, RGLOTE, DESCRICAOLOTE, QUANTIDADELIQUIDA, (SELECT COUNT(*) FROM ZREPASSE R(NOLOCK) WHERE R.IDLOTE=Z.IDLOTE AND R.CODCOLIGADA=Z.CODCOLIGADA) REPASSES FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND NUMBLORIGEM=@BLOCO AND DESCRICAOLOTE LIKE 'CHAPA%' ORDER BY RGLOTE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:ControlParameter Name="BLOCO" ControlID="tbBloco" PropertyName="Text" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMotivos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODATIVIDADE, DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE ATIVO=1 AND CODCOLIGADA=@CODCOLIGADA ORDER BY DSCATIVIDADE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script src="benef.js"></script>
    <script>var codcoligada = '<%= Session["codcoligada"] %>';</script>
</asp:Content>
