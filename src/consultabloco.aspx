<%@ Page Title="Consulta bloco" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="consultabloco.aspx.cs" Inherits="Zaltator.consultabloco" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divview" runat="server">
            <h3 id="titleblock" runat="server">Consulta bloco</h3>
            <p>Status:
                <asp:DropDownList ID="ddstatus" runat="server" DataSourceID="dsStatus" DataTextField="DESCRICAO" DataValueField="IDSTATUS" AppendDataBoundItems="true" AutoPostBack="true">
                    <asp:ListItem Text="Todos" Value="0" />
                </asp:DropDownList>
                <a id="Button2" runat="server" href="consultabloco.aspx">Atualizar</a>
                <a id="Button7" runat="server" href="invblock.aspx">Inventário de blocos</a></p>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                <Columns>
                    <asp:TemplateField HeaderText="Bloco"><ItemTemplate>
                        <a target="_blank" href='invblockdet.aspx?idlote=<%# Eval("IDLOTE") %>&block=<%# Eval("NUMBLORIGEM") %>&coligada=<%# Eval("CODCOLIGADA") %>&guid=<%# Eval("GUID") %>'><%# Eval("NUMBLORIGEM") %></a>
                    </ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                    <asp:BoundField DataField="STATUSBLOCO" HeaderText="Status" />
                    <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                    <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp. líq." />
                    <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt. líq." />
                    <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Larg. líq." />
                    <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3 líq." />
                    <asp:BoundField DataField="CODLOCALIZACAO" HeaderText="Localização" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.CODCOLIGADA, A.IDLOTE, A.NUMBLORIGEM, A.GUID, REPLACE(A.DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, A.COMPRIMENTOLIQUIDO, A.ALTURALIQUIDA, A.ESPESSURALIQUIDA, A.QUANTIDADELIQUIDA, A.CODLOCALIZACAO, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) WHERE IDSTATUS=T.IDSTATUS) STATUSBLOCO FROM ZLOTEPRDCOMPL A(NOLOCK) LEFT JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=A.IDLOTE AND T.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODCOLIGADA = @codcoligada AND A.DESCRICAOLOTE LIKE 'BLOCO%' AND (@idstatus = 0 OR T.IDSTATUS = @idstatus) ORDER BY A.DESCRICAOLOTE, A.NUMBLORIGEM">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
                <asp:ControlParameter Name="idstatus" ControlID="ddstatus" PropertyName="SelectedValue" Type="Int32" DefaultValue="0" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsStatus" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDSTATUS, DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) ORDER BY IDSTATUS" />
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>
