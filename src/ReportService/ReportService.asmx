<%@ WebService Language="C#" Class="ReportService" %>
