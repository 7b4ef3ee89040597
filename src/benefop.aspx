<%@ Page Title="OPs de beneficiamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="benefop.aspx.cs" Inherits="Zaltator.benefop" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">OPs de beneficiamento <asp:Label ID="lbl" runat="server" /></h3>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <p>Bloco: <input type="text" name="input_serrada" id="input_serrada" />
                <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
                <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='benefop.aspx'; return false;" />
                <a href="benef.aspx">Beneficiar chapas</a></p>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField HeaderText="Ordem"><ItemTemplate><a href='benefopedit.aspx?order=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>&bloco=<%# HttpUtility.UrlEncode(Eval("NUMLOTE").ToString()) %>'><%# Eval("CODORDEM") %></a></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="NUMLOTE" HeaderText="Bloco" />
                    <asp:BoundField DataField="RECCREATEDON" HeaderText="Criada em" />
                    <asp:BoundField DataField="RESPONSAVEL" HeaderText="Responsável" />
                    <asp:BoundField DataField="DSCSTATUS" HeaderText="Status" />
                    <asp:BoundField DataField="STATUSNFT" HeaderText="NFT" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnexclui" runat="server" Text="Excluir" CommandArgument='<%# Eval("CODORDEM") %>' OnClick="excluiserrada" OnClientClick="return confirm('Excluir a ordem?');" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT *, CASE WHEN STATUS=5 THEN 'Concluída' WHEN STATUS=0 THEN 'Criada' WHEN STATUS=2 THEN 'Liberada' WHEN STATUS=3 THEN 'Apontamento' END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' ELSE 'Sim' END AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='BENEFICIAMENTO' ORDER BY RECCREATEDON DESC">
            <SelectParameters></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
