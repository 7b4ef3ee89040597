<%@ Page Title="OPs de recortados" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="indtiles.aspx.cs" Inherits="Zaltator.indtiles" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><asp:Label ID="Label1" runat="server" Text="Ordens de produção de recortados" /></h3>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <p><asp:Button ID="Button4" runat="server" Text="Nova OP" OnClientClick="window.open('indtilesedit.aspx?order=-1', '_blank'); return false;" />
                <asp:Button ID="Button2" runat="server" Text="Hoje" CommandArgument="hoje" OnClick="btnBusca_Click" />
                <asp:Button ID="Button5" runat="server" Text="Semana" CommandArgument="semana" OnClick="btnBusca_Click" />
                <asp:Button ID="Button3" runat="server" Text="Mês" CommandArgument="mes" OnClick="btnBusca_Click" /></p>
            <p>OP: <input type="text" name="input_serrada" id="input_serrada" />
                De: <input type="date" name="dtinicial" id="dtinicial" /> Até: <input type="date" name="dtfinal" id="dtfinal" />
                <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
                <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='indtiles.aspx'; return false;" /></p>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField HeaderText="OP"><ItemTemplate>
                        <a target="_blank" href='indtilesedit.aspx?order=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>'><%# Eval("CODORDEM") %></a>
                    </ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="DSCORDEM" HeaderText="Descrição" />
                    <asp:BoundField DataField="DTHRINICIALORIGINAL" HeaderText="Criada em" />
                    <asp:BoundField DataField="DTHRINICIALEFET" HeaderText="Início" />
                    <asp:BoundField DataField="DTHRFINALEFET" HeaderText="Fim" />
                    <asp:BoundField DataField="DSCSTATUS" HeaderText="Situação" />
                    <asp:BoundField DataField="STATUSNFT" HeaderText="NFT" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnexclui" runat="server" Text="Excluir" CommandArgument='<%# Eval("CODORDEM") %>' OnClick="excluiserrada"
                            OnClientClick="return confirm('Excluir a OP com seus apontamentos e movimentos?');" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <div class="modal2" style="display: none">
            <asp:UpdatePanel ID="panel_erro" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <asp:TextBox ID="msg_erro" runat="server" TextMode="MultiLine" Rows="4" Columns="80" Visible="false" />
            </ContentTemplate></asp:UpdatePanel>
        </div>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 100 *, CASE WHEN STATUS=5 THEN 'Concluída' WHEN STATUS=0 THEN 'Criada' WHEN STATUS=2 THEN 'Liberada' WHEN STATUS=3 THEN 'Apontamento' END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' ELSE 'Sim' END AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='RECORTADOS' AND CODCOLIGADA=@codcoligada ORDER BY DTHRINICIALORIGINAL DESC">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
