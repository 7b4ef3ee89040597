<%@ Page Title="Pedidos de blocos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="orderblock.aspx.cs" Inherits="Zaltator.OrderBlock" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Pedidos de venda de blocos <asp:Label ID="lbl" runat="server" /></h3>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <p><asp:Button ID="btnbuscacustomer" runat="server" Text="Atualizar" />
                    <asp:Button ID="Button1" runat="server" Text="Novo pedido" OnClientClick="window.open('OrderBlockDet.aspx?idmov=-1&nummov=Novo', '_blank'); return false;" /></p>
                <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>Buscando...</ProgressTemplate></asp:UpdateProgress>
                <asp:GridView ID="GridView1" runat="server" DataSourceID="dsPedBlock" AutoGenerateColumns="false" CssClass="table" EmptyDataText="Nenhum pedido de blocos.">
                    <Columns>
                        <asp:TemplateField HeaderText="Pedido"><ItemTemplate>
                            <a target="_blank" href='OrderBlockDet.aspx?idmov=<%# Eval("IDMOV") %>&nummov=<%# Eval("NUMEROMOV") %>'><%# Eval("NUMEROMOV") %></a>
                        </ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="IDMOV" HeaderText="Id" />
                        <asp:BoundField DataField="DATAEMISSAO" HeaderText="Emissão" DataFormatString="{0:dd/MM/yyyy}" />
                        <asp:BoundField DataField="CLIENTE" HeaderText="Cliente" />
                        <asp:BoundField DataField="VALORBRUTO" HeaderText="Valor bruto" DataFormatString="{0:n2}" />
                        <asp:BoundField DataField="VALORLIQUIDO" HeaderText="Valor líquido" DataFormatString="{0:n2}" />
                        <asp:BoundField DataField="STATUS" HeaderText="Status" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="dsPedBlock" runat="server" OnSelecting="dsPedBlock_Selecting"
            SelectCommand="SELECT M.IDMOV, M.NUMEROMOV, M.DATAEMISSAO, F.NOMEFANTASIA CLIENTE, M.VALORBRUTO, M.VALORLIQUIDO, M.STATUS FROM TMOV M(NOLOCK) LEFT JOIN FCFO F(NOLOCK) ON F.CODCFO=M.CODCFO AND F.CODCOLIGADA=M.CODCOLCFO WHERE M.CODCOLIGADA=@CODCOLIGADA AND M.CODTMV=@CODTMV ORDER BY M.IDMOV DESC">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /><asp:Parameter Name="CODTMV" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
