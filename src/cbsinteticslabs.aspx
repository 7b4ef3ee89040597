<%@ Page Title="Geração de chapas sintéticas" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="cbsinteticslabs.aspx.cs" Inherits="Zaltator.cbsinteticslabs" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><%: Title %></h3>
        <p>Lote (fio): <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsBlocos" DataTextField="FIO" DataValueField="NUMEROFIO"
                AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged">
                <asp:ListItem Text="Selecione" Value="" />
            </asp:DropDownList>
            Entrada: <asp:TextBox ID="dataentrada" runat="server" TextMode="Date" />
            <asp:Button ID="btngera" runat="server" Text="Gerar chapas" OnClick="gerachapas" />
            <input type="button" value="Medidas" onclick="location.href = 'slabs2.aspx?order=' + encodeURIComponent(new URLSearchParams(location.search).get('order')) + '&fio=' + encodeURIComponent($('#DropDownList1').val());" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsMovEstoque" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="RGLOTE" HeaderText="Chapa" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Produto" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comprimento" />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Altura" />
                <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Espessura" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT NUMEROFIO, NUMEROFIO+' - '+CAST(QTDUND AS VARCHAR)+' chapas' FIO FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=@CODCOLIGADA ORDER BY NUMEROFIO">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMovEstoque" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMovEstoque_Selecting"
            SelectCommand="SELECT RGLOTE, DESCRICAOLOTE, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ESPESSURALIQUIDA, QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=@CODORDEM AND NUMBLORIGEM=@NUMBLORIGEM AND CODCOLIGADA=@CODCOLIGADA ORDER BY RGLOTE">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:Parameter Name="NUMBLORIGEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
