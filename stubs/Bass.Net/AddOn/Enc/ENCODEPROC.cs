/*
 * A stand-in for the BASSenc add-on's callback type, which BaseEncoder.Start takes. The stand-in's
 * encoders never call it.
 */
namespace Un4seen.Bass.AddOn.Enc;

public delegate void ENCODEPROC(int handle, int channel, IntPtr buffer, int length, IntPtr user);
