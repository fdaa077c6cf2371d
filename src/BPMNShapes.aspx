<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BPMNShapes.aspx.cs" Inherits="WebApplication2.BPMNShapes" %>
<%@ Register TagPrefix="ej" Namespace="Syncfusion.JavaScript.Web" Assembly="Syncfusion.EJ.Web" %>
<!DOCTYPE html>
<html>
<head>
    <title>BPMN Shapes</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <ej:SymbolPalette ID="symbolpalette" runat="server" />
        <ej:Diagram ID="DiagramContent" runat="server" />
    </form>
    <script type="text/javascript">
        // The diagram's client events, named by OnClientNodeCollectionChange and OnClientDrop.
        function nodecollectionchange(args) { }
        function drop(args) { }
    </script>
</body>
</html>
