<%@ Page Title="Inventário de blocos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="invblock.aspx.cs" Inherits="Zaltator.invblock" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divview" runat="server">
            <h3 id="titleblock" runat="server">Inventário de blocos <asp:Label ID="lbl" runat="server" /></h3>
            <p>Coligada:
                <asp:DropDownList ID="input_coligada" runat="server" DataSourceID="dsColigadas" DataTextField="NOME" DataValueField="CODCOLIGADA" />
                Bloco: <input type="text" name="input_num_bloco" id="input_num_bloco" value="<%: Request.Form["input_num_bloco"] %>" />
                Material: <input type="text" name="input_material" id="input_material" value="<%: Request.Form["input_material"] %>" />
                <asp:Button ID="btnfiltro" runat="server" Text="Buscar" OnClick="btnbuscacustomer_Click" /></p>
            <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                <ContentTemplate>
                    <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='invblock.aspx'; return false;" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="upModal"><ProgressTemplate>Buscando...</ProgressTemplate></asp:UpdateProgress>
            <asp:UpdatePanel ID="upModal" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlock" AutoGenerateColumns="false" CssClass="table" AllowSorting="true"
                        OnSorted="GridView1_Sorted" EmptyDataText="Nenhum bloco encontrado.">
                        <Columns>
                            <asp:TemplateField><ItemTemplate>
                                <input type="checkbox" class="sel" value='<%# Eval("IDLOTE") %>,<%# Eval("CODCOLIGADA") %>' />
                                <a target="_blank" href='loteeditbloco.aspx?idlote=<%# Eval("IDLOTE") %>&colig=<%# Eval("CODCOLIGADA") %>'>Editar</a>
                            </ItemTemplate></asp:TemplateField>
                            <asp:TemplateField HeaderText="Bloco" SortExpression="NUMBLORIGEM"><ItemTemplate>
                                <a target="_blank" href='invblockdet.aspx?idlote=<%# Eval("IDLOTE") %>&block=<%# Eval("NUMBLORIGEM") %>&coligada=<%# Eval("CODCOLIGADA") %>&guid=<%# Eval("GUID") %>'><%# Eval("NUMBLORIGEM") %></a>
                            </ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" SortExpression="DESCRICAOLOTE" />
                            <asp:BoundField DataField="STATUSBLOCO" HeaderText="Status" SortExpression="STATUSBLOCO" />
                            <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" SortExpression="QUALIDADE" />
                            <asp:BoundField DataField="COMPRIMENTOBRUTO" HeaderText="Comp. bruto" />
                            <asp:BoundField DataField="ALTURABRUTA" HeaderText="Alt. bruta" />
                            <asp:BoundField DataField="ESPESSURABRUTA" HeaderText="Larg. bruta" />
                            <asp:BoundField DataField="QUANTIDADEBRUTA" HeaderText="M3 bruto" SortExpression="QUANTIDADEBRUTA" />
                            <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp. líq." />
                            <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt. líq." />
                            <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Larg. líq." />
                            <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3 líq." SortExpression="QUANTIDADELIQUIDA" />
                            <asp:BoundField DataField="QUADROTE" HeaderText="Quadrote" />
                            <asp:BoundField DataField="PRANCHA" HeaderText="Prancha" />
                        </Columns>
                    </asp:GridView>
                    <asp:SqlDataSource ID="dsBlock" runat="server"
                        SelectCommand="SELECT A.CODCOLIGADA, QUANTIDADEBRUTA, A.IDLOTE, NUMBLORIGEM, REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, COMPRIMENTOBRUTO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ALTURABRUTA, ESPESSURABRUTA, ESPESSURALIQUIDA, QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD WHERE IDSTATUS=TLOTEPRD.IDSTATUS) STATUSBLOCO, QUADROTE, A.GUID, PRANCHA FROM ZLOTEPRDCOMPL A(NOLOCK) LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA LEFT JOIN TLOTEPRD(NOLOCK) ON A.IDLOTE=TLOTEPRD.IDLOTE AND TLOTEPRD.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODCOLIGADA = @coligada AND A.DESCRICAOLOTE LIKE 'BLOCO%' ORDER BY A.DESCRICAOLOTE, NUMBLORIGEM DESC">
                        <SelectParameters>
                            <asp:ControlParameter Name="coligada" ControlID="input_coligada" PropertyName="SelectedValue" />
                        </SelectParameters>
                    </asp:SqlDataSource>
                    <asp:Button ID="Button3" runat="server" Text="Voltar" OnClientClick="history.back(); return false;" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <p>Alterar os blocos marcados: Localização <input id="codlocalizacao" class="z" style="width:80px" /> <a href="#" onclick="lista('listaloc.aspx'); return false;">...</a>
                Qualidade <input id="codclassificacao" class="z" style="width:50px" /> <a href="#" onclick="lista('listqual.aspx'); return false;">...</a>
                Frente <input id="codfrente" class="z" style="width:60px" /> <a href="#" onclick="lista('listafrentes.aspx'); return false;">...</a>
                Status <input id="idstatus" class="t num" style="width:40px" /> <a href="#" onclick="lista('liststatus.aspx'); return false;">...</a>
                <input type="button" value="Alterar" onclick="alterablocos();" /></p>
        </div>
        <asp:SqlDataSource ID="dsColigadas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCOLIGADA, CAST(CODCOLIGADA AS VARCHAR)+' - '+NOME NOME FROM GCOLIGADA(NOLOCK) ORDER BY CODCOLIGADA" />
    </form>
    <script src="lote.js"></script>
    <script>
        function alterablocos() {
            var lotes = $('.sel:checked').map(function () { return this.value; }).get();
            if (!lotes.length) { toastr.warning('Marque os blocos !'); return; }
            $.post('webservices.asmx/ChangeMultiBlocos', { lotes: lotes.join(';'), camposzlote: campos('z', true), campostlote: campos('t', true), camposcompl: '' }, function (x) {
                var r = $(x).find('string').text();
                if (r != 'true') toastr.warning(r); else { toastr.success('Blocos alterados !'); $('#btnfiltro').click(); }
            });
        }
    </script>
</asp:Content>
