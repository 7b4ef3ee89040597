<%@ Page Title="Etiquetas" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="serradalabel.aspx.cs" Inherits="Zaltator.serradalabel" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:ListView ID="ListView1" runat="server">
            <LayoutTemplate><div><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></div></LayoutTemplate>
            <ItemTemplate>
                <div class="etiqueta" style="display:inline-block; border:1px solid #000; margin:4px; padding:6px; width:300px">
                    <b><%# Eval("RGLOTE") %></b><br />
                    <%# Eval("DESCRICAOLOTE") %><br />
                    Bloco: <%# Eval("NUMBLORIGEM") %> - Serrada: <%# Eval("CODORDEM") %><br />
                    <%# Eval("COMPRIMENTOLIQUIDO") %> x <%# Eval("ALTURALIQUIDA") %> x <%# Eval("ESPESSURALIQUIDA") %> = <%# Eval("QUANTIDADELIQUIDA") %> m2
                </div>
            </ItemTemplate>
            <EmptyDataTemplate>Nenhuma chapa para esta serrada.</EmptyDataTemplate>
        </asp:ListView>
        <asp:SqlDataSource ID="dsLista" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT * FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=@ordem">
            <SelectParameters><asp:QueryStringParameter Name="ordem" QueryStringField="ordem" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>
