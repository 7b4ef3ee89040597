<%@ Page Title="Carregamento eletrônico" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="eletrload.aspx.cs" Inherits="Zaltator.eletrload" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager2" runat="server" />
        <h3>Carregamento eletrônico - mercado interno</h3>
        <asp:Button ID="Button1" runat="server" Text="Montar carga" OnClientClick="location.href='cargamont.aspx'; return false;" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Button ID="Button2" runat="server" Text="Atualizar" OnClick="Button2_Click" />
                <asp:GridView ID="GridView1" runat="server" DataSourceID="dsLoadMI" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true" EmptyDataText="Nenhum pedido em carregamento.">
                    <Columns>
                        <asp:TemplateField HeaderText="Pedido"><ItemTemplate>
                            <a href="#" onclick="window.open('detmovprd.aspx?idmov=<%# Eval("IDMOV") %>', '_blank', 'width=900,height=600'); return false;"><%# Eval("NUMEROMOV") %></a>
                        </ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="DATAEMISSAO" HeaderText="Emissão" DataFormatString="{0:dd/MM/yyyy}" />
                        <asp:BoundField DataField="CLIENTE" HeaderText="Cliente" />
                        <asp:BoundField DataField="STATUS" HeaderText="Status" />
                        <asp:BoundField DataField="LOTES" HeaderText="Lotes" />
                        <asp:BoundField DataField="CARREGADOS" HeaderText="Carregados" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="dsLoadMI" runat="server" OnSelecting="dsLoadMI_Selecting"
            SelectCommand="SELECT M.IDMOV, M.NUMEROMOV, M.DATAEMISSAO, F.NOMEFANTASIA CLIENTE, M.STATUS, (SELECT COUNT(*) FROM TITMLOTEPRD(NOLOCK) WHERE IDMOV=M.IDMOV AND CODCOLIGADA=M.CODCOLIGADA) LOTES, (SELECT COUNT(*) FROM ZMDCARGAS(NOLOCK) WHERE IDMOV=M.IDMOV AND CODCOLIGADA=M.CODCOLIGADA) CARREGADOS FROM TMOV M(NOLOCK) LEFT JOIN FCFO F(NOLOCK) ON F.CODCOLIGADA=M.CODCOLCFO AND F.CODCFO=M.CODCFO WHERE M.CODTMV = @codtmv AND M.CODCOLIGADA = @codcoligada AND M.STATUS = 'A' ORDER BY M.DATAEMISSAO">
            <SelectParameters>
                <asp:Parameter Name="codtmv" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
