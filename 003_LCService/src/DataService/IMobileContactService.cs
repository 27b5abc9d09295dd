// The contact operations are declared once, as the service contract IContact that ILCWcf inherits.
global using IMobileContactService = LCService.Wcf.Contract.IContact;
