// Stands in for the nfloat alias that the macOS SDK gives every project (NFloat since .NET 6).
global using nfloat = System.Runtime.InteropServices.NFloat;
