<%@ WebService Language="C#" CodeBehind="src/ws_sys.asmx.cs" Class="quasarel.ws_sys" %>
