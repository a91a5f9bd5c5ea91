<%@ Application Codebehind="Global.asax.cs" Inherits="Insurance.MvcApplication" Language="C#" %>
