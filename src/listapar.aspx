<%@ Page Title="Parâmetros da fábrica" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="listapar.aspx.cs" Inherits="Zaltator.listapar" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Parâmetros da fábrica <asp:Label ID="lbl" runat="server" /></h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsParametros" DefaultMode="Edit">
            <EditItemTemplate>
                <p>Entrada de produção: <asp:DropDownList ID="entrada" runat="server" DataSourceID="dsTipoMOv" DataTextField="NOME" DataValueField="CODTMV" SelectedValue='<%# Bind("CODTMVENTRADA") %>' AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList></p>
                <p>Saída para produção: <asp:DropDownList ID="saida" runat="server" DataSourceID="dsTipoMOv" DataTextField="NOME" DataValueField="CODTMV" SelectedValue='<%# Bind("CODTMVSAIDA") %>' AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList></p>
                <p>Entrada de subproduto: <asp:DropDownList ID="subproduto" runat="server" DataSourceID="dsTipoMOv" DataTextField="NOME" DataValueField="CODTMV" SelectedValue='<%# Bind("CODTMVENTRADASUBP") %>' AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList></p>
                <p>Transferência de estoque reservado: <asp:DropDownList ID="reserva" runat="server" DataSourceID="dsTipoMOv" DataTextField="NOME" DataValueField="CODTMV" SelectedValue='<%# Bind("CODTMVTRANSFESTQRESERVA") %>' AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList></p>
                <asp:Button ID="btnPost" runat="server" Text="Gravar" OnClick="btnPost_Click" />
            </EditItemTemplate>
        </asp:FormView>
        <asp:SqlDataSource ID="dsParametros" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsParametros_Selecting"
            SelectCommand="SELECT CODTMVENTRADA, CODTMVSAIDA, CODTMVENTRADASUBP, CODTMVTRANSFESTQRESERVA FROM KPARAMETROSFACTOR(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODFILIAL=@CODFILIAL"
            UpdateCommand="UPDATE KPARAMETROSFACTOR SET CODTMVENTRADA=@CODTMVENTRADA, CODTMVSAIDA=@CODTMVSAIDA, CODTMVENTRADASUBP=@CODTMVENTRADASUBP, CODTMVTRANSFESTQRESERVA=@CODTMVTRANSFESTQRESERVA WHERE CODCOLIGADA=@CODCOLIGADA AND CODFILIAL=@CODFILIAL">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /><asp:Parameter Name="CODFILIAL" /></SelectParameters>
            <UpdateParameters><asp:Parameter Name="CODTMVENTRADA" /><asp:Parameter Name="CODTMVSAIDA" /><asp:Parameter Name="CODTMVENTRADASUBP" /><asp:Parameter Name="CODTMVTRANSFESTQRESERVA" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:Parameter Name="CODFILIAL" DefaultValue="1" /></UpdateParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsTipoMOv" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsTipoMOv_Selecting"
            SelectCommand="SELECT CODTMV, CODTMV + ' - ' + NOME NOME FROM TTMV(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODTMV">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCarga" runat="server" />
    </form>
</asp:Content>
