<%@ Page Title="Beneficiamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="benef.aspx.cs" Inherits="Zaltator.benef" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Beneficiamento de chapas</h3>
        <p>Bloco: <asp:TextBox ID="tbBloco" runat="server" Width="80" />
            Estágio de origem: <asp:DropDownList ID="estagioorigem" runat="server" DataSourceID="dsOrigem" DataTextField="DESCRICAO" DataValueField="CODTB3FAT" />
            <asp:Button ID="btnbusca" runat="server" Text="Buscar" OnClick="btnBusca" /></p>
        <p>Estágio de destino: <asp:DropDownList ID="estagiofim" runat="server" DataSourceID="dsAcabados" DataTextField="DESCRICAO" DataValueField="CODTB3FAT" />
            Politriz: <asp:DropDownList ID="dpPolitriz" runat="server" DataSourceID="dsPolitriz" DataTextField="DSCEQUIPAMENTO" DataValueField="CODEQUIPAMENTO" />
            Localização: <asp:DropDownList ID="dpLocal" runat="server" DataSourceID="dsLocal" DataTextField="DESCRICAO" DataValueField="CODLOCALIZACAO" />
            Data: <input type="date" id="datamov" />
            <input type="button" value="Beneficiar" onclick="gera($('#estagiofim').val(), $('#dpPolitriz').val(), $('#dpLocal').val());" /></p>
        <p>Comprimento: <asp:TextBox ID="compmulti" runat="server" Width="60" /> Altura: <asp:TextBox ID="altmulti" runat="server" Width="60" />
            <input type="button" value="Aplicar a todas" onclick="aplica();" />
            Repasse: <asp:DropDownList ID="codmotivo" runat="server" DataSourceID="dsMotivos" DataTextField="DSCATIVIDADE" DataValueField="CODATIVIDADE" />
            <input type="button" value="Enviar para repasse" onclick="repasse($('#codmotivo').val(), '', $('#datamov').val() || new Date().toISOString().substr(0, 10));" /></p>
        <table id="insumos" class="table"></table>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate>
                    <input type="checkbox" class="sel" /> <%# Eval("RGLOTE") %>
                    <input type="hidden" class="idlote" value='<%# Eval("IDLOTE") %>' /><input type="hidden" class="idprd" value='<%# Eval("IDPRD") %>' />
                    <input type="hidden" class="m2" value='<%# Eval("QUANTIDADELIQUIDA") %>' />
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:TemplateField HeaderText="Comp. bruto"><ItemTemplate><input class="compb" size="6" value='<%# Eval("COMPRIMENTOBRUTO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Alt. bruta"><ItemTemplate><input class="altb" size="6" value='<%# Eval("ALTURABRUTA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Comp. líquido"><ItemTemplate><input class="compl" size="6" value='<%# Eval("COMPRIMENTOLIQUIDO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Alt. líquida"><ItemTemplate><input class="altl" size="6" value='<%# Eval("ALTURALIQUIDA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Espessura" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT A.IDPRD, A.IDLOTE, DESCRICAOLOTE, RGLOTE, COMPRIMENTOBRUTO, ALTURABRUTA, QUANTIDADEBRUTA, QUANTIDADELIQUIDA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ESPESSURALIQUIDA FROM ZLOTEPRDCOMPL A(NOLOCK), TLOTEPRDLOC B(NOLOCK), TPRD C(NOLOCK) WHERE (A.REAPROV=0 OR A.REAPROV IS NULL) AND A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA AND C.IDPRD=A.IDPRD AND C.CODCOLIGADA=A.CODCOLIGADA AND B.CODFILIAL=@filial AND B.CODLOC=@codloc AND B.SALDOFISICO2>=1 AND C.CODTB3FAT=@estagio AND NUMBLORIGEM=@bloco AND A.CODCOLIGADA=@codcoligada ORDER BY A.IDLOTE ASC">
            <SelectParameters><asp:Parameter Name="filial" /><asp:Parameter Name="codloc" /><asp:Parameter Name="estagio" /><asp:Parameter Name="bloco" /><asp:Parameter Name="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsOrigem" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODTB3FAT, DESCRICAO FROM TTB3(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODTB3FAT">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAcabados" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODTB3FAT, DESCRICAO FROM TTB3(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODTB3FAT IN (SELECT CAST(EXECUCAO AS VARCHAR) FROM KATIVIDADE(NOLOCK) WHERE ATIVO=1 AND CODCOLIGADA=TTB3.CODCOLIGADA) ORDER BY CODTB3FAT">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsPolitriz" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsPolitriz_Selecting"
            SelectCommand="SELECT CODEQUIPAMENTO, DSCEQUIPAMENTO FROM KEQUIPAMENTO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DSCEQUIPAMENTO">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsLocal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsLocal_Selecting"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMotivos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODATIVIDADE, DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE ATIVO=1 AND CODCOLIGADA=@CODCOLIGADA ORDER BY DSCATIVIDADE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script src="benef.js"></script>
    <script>
        var codcoligada = '<%= Session["codcoligada"] %>';
        // insumos da ficha de beneficiamento do bloco no estágio de destino
        $('#estagiofim').change(function () {
            $('#insumos').empty();
            $.getJSON('singledit.aspx', { get: 'dt_benef_comp_', estagio: $('#estagiofim').val(), bloco: $('#tbBloco').val() }, function (r) {
                $.each(r, function (i, e) { $('#insumos').append($('<tr>').append($('<td>').text(e.NOMEFANTASIA), $('<td>').text(e.QTD + ' ' + e.CODUNDCONTROLE + '/M2'))); });
            });
        }).change();
    </script>
</asp:Content>
