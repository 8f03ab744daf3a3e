<%@ Application Codebehind="Global.asax.cs" Inherits="DALBERA.MvcApplication" Language="C#" %>
