<%@ Page Title="Lançamento manual de lotes" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="newlotes.aspx.cs" Inherits="Zaltator.newlotes" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Lançamento manual de lotes</h3>
        <p>Produto: <asp:DropDownList ID="produto" runat="server" DataSourceID="dsProduto" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" onchange="total();" />
            Status: <asp:DropDownList ID="statuslote" runat="server" DataSourceID="dsStatus" DataTextField="DESCRICAO" DataValueField="IDSTATUS" /></p>
        <p>Bloco: <asp:TextBox ID="bloco" runat="server" Width="80" />
            Chapa inicial: <asp:TextBox ID="sequenciallotes" runat="server" Width="40" Text="1" />
            Quantidade de chapas: <asp:TextBox ID="qtdund" runat="server" Width="40" Text="1" /></p>
        <p>Padrões: <asp:DropDownList ID="padrao1" runat="server" DataSourceID="dsPadrao" DataTextField="DESCRICAO" DataValueField="CODCLIENTE" AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList>
            <asp:DropDownList ID="padrao2" runat="server" DataSourceID="dsPadrao" DataTextField="DESCRICAO" DataValueField="CODCLIENTE" AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList>
            <asp:DropDownList ID="padrao3" runat="server" DataSourceID="dsPadrao" DataTextField="DESCRICAO" DataValueField="CODCLIENTE" AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList>
            Frente: <asp:DropDownList ID="frentematerial" runat="server" DataSourceID="dsFrente" DataTextField="DESCRICAO" DataValueField="CODFRENTE" AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList>
            Localização: <asp:DropDownList ID="dpLocal" runat="server" DataSourceID="dsLocal" DataTextField="DESCRICAO" DataValueField="CODLOCALIZACAO" AppendDataBoundItems="true"><asp:ListItem Value="" /></asp:DropDownList></p>
        <p>Bruto: <asp:TextBox ID="compbruto" runat="server" Width="60" CssClass="b" /> x <asp:TextBox ID="altbruta" runat="server" Width="60" CssClass="b" />
            x <asp:TextBox ID="largbruta" runat="server" Width="60" CssClass="b" /> = <asp:TextBox ID="totalbruto" runat="server" Width="70" /></p>
        <p>Líquido: <asp:TextBox ID="compliq" runat="server" Width="60" CssClass="l" /> x <asp:TextBox ID="altliq" runat="server" Width="60" CssClass="l" />
            x <asp:TextBox ID="largliq" runat="server" Width="60" CssClass="l" /> = <asp:TextBox ID="totaliq" runat="server" Width="70" />
            <small>(blocos em m3; chapas em m2, sem a largura)</small></p>
        <p><asp:Button ID="btngerar" runat="server" Text="Gerar lotes" OnClick="gerachapas" /></p>
        <h4>Últimos lotes lançados</h4>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsLotes" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Lote"><ItemTemplate>
                    <a target="_blank" href='<%# (Eval("TIPOPRD").ToString() == "1" ? "loteeditbloco" : "loteedit") + ".aspx?idlote=" + Eval("IDLOTE") + "&colig=" + Eval("CODCOLIGADA") %>'><%# Eval("RGLOTE") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Produto" />
                <asp:BoundField DataField="QUANTIDADEBRUTA" HeaderText="Bruto" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="Líquido" />
                <asp:BoundField DataField="CODLOCALIZACAO" HeaderText="Localização" />
                <asp:BoundField DataField="USERNAME" HeaderText="Usuário" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsLotes" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 50 CODCOLIGADA, IDLOTE, TIPOPRD, RGLOTE, DESCRICAOLOTE, QUANTIDADEBRUTA, QUANTIDADELIQUIDA, CODLOCALIZACAO, USERNAME FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODESTRUTURA='LctManual' ORDER BY IDLOTE DESC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsProduto" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDPRD, NOMEFANTASIA FROM TPRD(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND INATIVO=0 AND (NOMEFANTASIA LIKE 'BLOCO%' OR NOMEFANTASIA LIKE 'CHAPA%') ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsStatus" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDSTATUS, DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) ORDER BY IDSTATUS" />
        <asp:SqlDataSource ID="dsPadrao" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCLIENTE, DESCRICAO FROM GCONSIST(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODTABELA='PADRAO' ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsFrente" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODFRENTE, DESCRICAO FROM ZFRENTEMATERIAL(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsLocal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        function total() {
            var bloco = $('#produto option:selected').text().toUpperCase().indexOf('BLOCO') >= 0;
            $.each({ b: 'totalbruto', l: 'totaliq' }, function (c, t) {
                var m = $('.' + c).map(function () { return parseFloat(this.value.replace(',', '.')) || 0; }).get();
                $('#' + t).val((bloco ? m[0] * m[1] * m[2] : m[0] * m[1]).toFixed(3));
            });
        }
        $('.b, .l').change(total);
    </script>
</asp:Content>
