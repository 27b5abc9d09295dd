// The text message operations are declared once, as the service contract ISms that ILCWcf inherits.
global using IMobileSMSService = LCService.Wcf.Contract.ISms;
