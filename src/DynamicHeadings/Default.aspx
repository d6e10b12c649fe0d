<%@ Page Language="C#" %>
<%@ Register TagPrefix="dh" Namespace="RenmeRen.DynamicHeadings.Controls" Assembly="DynamicHeadings" %>
<!DOCTYPE html>
<html>
<head>
    <title>DynamicHeadings</title>
</head>
<body>
    <dh:DynamicHeading runat="server" Text="Some Text" HeadingStyle="title" HeaderLevel="1" HeadingCssClass="page-title" HeadingCssStyle="margin: 0 0 1em" />
    <dh:DynamicHeading runat="server" Text="A note with no heading tag" HeadingStyle="note" />
</body>
</html>
