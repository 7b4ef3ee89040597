<%@ Page Title="OPs de sintéticos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="opslab2.aspx.cs" Inherits="Zaltator.opslab2" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Ordens de produção de chapas sintéticas</h3>
        <p><input type="button" value="Nova OP" onclick="window.open('opslabs2edit.aspx?order=-1', '_blank');" />
            <asp:Button ID="Button2" runat="server" Text="Hoje" CommandArgument="hoje" OnClick="btnBusca_Click" />
            <asp:Button ID="Button5" runat="server" Text="Semana" CommandArgument="semana" OnClick="btnBusca_Click" />
            <asp:Button ID="Button3" runat="server" Text="Mês" CommandArgument="mes" OnClick="btnBusca_Click" /></p>
        <p>OP: <input type="text" name="input_serrada" id="input_serrada" />
            Data: <input type="date" name="input_data" id="input_data" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
            <input type="button" value="Limpar" onclick="location.href='opslab2.aspx';" /></p>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField HeaderText="OP"><ItemTemplate>
                        <a target="_blank" href='opslabs2edit.aspx?order=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>'><%# Eval("CODORDEM") %></a>
                    </ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="DSCORDEM" HeaderText="Descrição" />
                    <asp:BoundField DataField="DTHRINICIALORIGINAL" HeaderText="Criada em" />
                    <asp:BoundField DataField="DTHRINICIALEFET" HeaderText="Início" />
                    <asp:BoundField DataField="DTHRFINALEFET" HeaderText="Fim" />
                    <asp:BoundField DataField="DSCSTATUS" HeaderText="Situação" />
                    <asp:BoundField DataField="STATUSNFT" HeaderText="NFT" />
                    <asp:TemplateField><ItemTemplate>
                        <a target="_blank" href='cbsinteticslabs.aspx?order=<%# HttpUtility.UrlEncode(Eval("CODORDEM").ToString()) %>'>Gerar chapas</a>
                        <asp:Button ID="btnexclui" runat="server" Text="Excluir" CommandArgument='<%# Eval("CODORDEM") %>' OnClick="excluiserrada"
                            OnClientClick="return confirm('Excluir a OP e seus apontamentos?');" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 100 *, CASE WHEN STATUS=5 THEN 'Concluída' WHEN STATUS=0 THEN 'Criada' WHEN STATUS=2 THEN 'Liberada' WHEN STATUS=3 THEN 'Apontamento' END AS DSCSTATUS, CASE WHEN IDMOVNFT IS NULL THEN 'Não' ELSE 'Sim' END AS STATUSNFT FROM KORDEM(NOLOCK) WHERE FINALIDADE='SINTETICO' AND CODCOLIGADA=@filtrocoligada ORDER BY DTHRINICIALORIGINAL DESC">
            <SelectParameters><asp:SessionParameter Name="filtrocoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
