// The call operations are declared once, as the service contract IPhoneCall that ILCWcf inherits.
global using IMobilePhoneCallService = LCService.Wcf.Contract.IPhoneCall;
