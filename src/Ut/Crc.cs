using System;

using System.Windows.Forms;

namespace ME.Ut
{
  /// <summary>
  /// Trida pro vypocet CRC
  /// </summary>
  public class Crc
  {
    #region Private členské proměnné

      // ukazatel na vypočtené tabulky jednotlivých variant CRC algoritmu
      private static uint[] crc32tab    = new uint[256];
      /// <summary>
      /// The tables are filled once by CrcTabsInit and shared by all calls.
      /// </summary>
      private static uint[] posixtab    = new uint[256];
      private static ushort[] crc16tab  = new ushort[256];
      private static ushort[] crc16tabnew  = new ushort[256];
      private static ulong[] crc64tab  = new ulong[256];
	  
	  // priznak ze byly initializovany tabulky
	  private static bool bInitialized = false;
	  
    #endregion Private členské proměnné

    #region Konstruktor (default)
    /// <summary>
    /// konstruktor
    /// </summary>
    private Crc()
    {
	}
    #endregion Konstruktor (default)


    #region Metody

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá pod-součty CRC pro všechny verze algoritmu a délku datového bloku
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Pole hodnot pod-součtů CRC a délky</returns>
    // ===================================================================    
    // ===================================================================    
    public static CrcSums CalcAllCrcs(byte[] arrData)
    {
      // arrData must not be null, because Length is read first. The block is read once per
      // algorithm, seven passes in all. CRC16 is taken in mode 0.
      CrcSums objSums = new CrcSums();
      objSums.nLength  = arrData.Length;
      objSums.nAdler32 = CalcAdler32(arrData);
      objSums.nCRC64   = CalcCrc64(arrData);
      objSums.nPosix   = CalcPosix(arrData);
      objSums.nCRC32   = CalcCrc32(arrData);
      objSums.nBSDSum  = CalcBSDSum(arrData);
      objSums.nSysVSum = CalcSysVSum(arrData);
      objSums.nCRC16   = CalcCrc16(arrData, 0);
      return objSums;
    }
	
    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá CRC64
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Vypočítané CRC64 pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static ulong CalcCrc64(byte[] arrData)
    {
		CrcTabsInit();
		
		// Starts at 0 and has no final xor, so an empty block returns 0.
		ulong crc = 0;
		ulong i, j;
		
		foreach (byte b in arrData)
		{
			i = crc >> 8;
			// Reflected step: the low byte of crc xor the data byte selects the entry, and crc
			// moves right by a byte.
			j = crc64tab[((crc ^ b) & 0xff)];
			crc = i ^ j;
		}
		return crc;
	}	
	
    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá CRC Adler32
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Vypočítané CRC Adler32 pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static uint CalcAdler32(byte[] arrData)
    {
		CrcTabsInit();
		
		// a starts at 1, so an empty block returns 1. Reducing modulo 65521 after every byte keeps
		// a and b small enough that uint never overflows. Example: the single byte 0x61 gives a =
		// 0x62 and b = 0x62, so the result is 0x00620062.
		uint a = 1, b = 0;
		
		foreach (byte data in arrData)
		{
			a += data;
			b += a;

			a %= 65521;
			b %= 65521;
		}
		return (b << 16) | a;
	}	

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá POSIX CRC
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Vypočítané POSIX CRC pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static uint CalcPosix(byte[] arrData)
    {
		CrcTabsInit();
		
		long i = 0;
		uint s = 0;
		
		foreach (byte data in arrData)
		{
			i++;
			// Most significant byte first: the top byte of s xor the data byte picks the table
			// entry, and s moves left by a byte.
			s = (s << 8) ^ posixtab[((s >> 24) ^ data) & 0xff];
		}
	
		// After the data, the byte count i is fed in, least significant byte first, until it
		// reaches zero. Example: 300 bytes (0x12C) feeds 0x2C, then 0x01. Empty input feeds
		// nothing, so s stays 0 and the result is 0xFFFFFFFF.
		while (i > 0)
		{
			s = (s << 8) ^ posixtab[((s >> 24) ^ i) & 0xff];
			i >>= 8;
		}

		return ((~s) & 0xffffffff);
    }

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá CRC32
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Vypočítané CRC32 pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static uint CalcCrc32(byte[] arrData)
    {
 	  CrcTabsInit();

      // Because s starts at 0xFFFFFFFF and is xored with the same value at the end, an empty block
      // returns 0.
      UInt32 s = 0xFFFFFFFF;
	
	  foreach (byte data in arrData)
	  {
		 // & binds tighter than ^, so the mask applies only to s >> 8. That value already fits in
		 // 24 bits, so the step is the usual reflected table update.
		 s = crc32tab[(s ^ data) & 0xFF] ^ (s >> 8) & 0xFFFFFF;
	  }
	
	  return s ^ 0xFFFFFFFF;
	}

    /// <summary>
    /// Zapocita jeden bajt do prubezneho CRC-32 (bez uvodniho a zaverecneho xor).
    /// </summary>
    public static uint UpdateCrc32(uint nCrc, byte b)
    {
      CrcTabsInit();
      return crc32tab[(nCrc ^ b) & 0xFF] ^ (nCrc >> 8);
    }

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá BSD Check Sum
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Vypočítanou BSD Check Sum pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static ushort CalcBSDSum(byte[] arrData)
    {
      CrcTabsInit();
	  
      ushort s = 0;
		
	  foreach (byte data in arrData)
	  {
		 // Rotates s right by one bit, moving bit 0 into bit 15. Example: s = 0x0003 becomes
		 // 0x8001, and adding byte 0x10 gives 0x8011.
		 if ((s & 1) == 1) s = (ushort)((s >> 1) + 0x8000);
	     else s >>= 1;		
   		 // The sum is narrowed back to ushort, so it wraps modulo 65536.
   		 s += data;
		 s &= 0xffff;
	  }
	
	  return s;
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá SYSV Check Sum
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <returns>Vypočítanou SYSV Check Sum pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static ushort CalcSysVSum(byte[] arrData)
    {
	  CrcTabsInit();
	  
      // The uint total wraps silently after about 16.8 million bytes of 0xFF (2^32 / 255). The
      // result is the total modulo 65535, so a total of exactly 65535 gives 0.
      uint s = 0;
		
	  foreach (byte data in arrData)
	  {
		 s += data;	
      }
	
	  return (ushort)(s % 65535);
	}
	
    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Vypočítá CRC16
    /// </summary>
    /// <param name="arrData">Zdrojový datový blok</param>
    /// <param name="mode">Mode</param>
    /// <returns>Vypočítané CRC16 pro daný blok</returns>
    // ===================================================================    
    // ===================================================================    
    public static ushort CalcCrc16(byte[] arrData, int mode)
    {
 	  CrcTabsInit();

      // Mode 1 uses the IBM table, starts at 0 and applies no final xor. Any other mode value uses
      // the CCITT table, starts at 0xFFFF and xors with 0xFFFF at the end.
      UInt16 s = 0xffff;
	  if (mode == 1) s = 0;
	
	  foreach (byte data in arrData)
	  {
		 // & binds tighter than ^, so only s >> 8 is masked before the xor with the table entry.
		 if (mode == 1) s = (UInt16)((s >> 8) & 0xff ^ crc16tab[(s ^ data) & 0xff]);
		 else s = (UInt16)((s >> 8) & 0xff ^ crc16tabnew[(s ^ data) & 0xff]);
	  }
	
      if (mode == 1)
	  {
		return s;
	  }
      else
	  {		  
		return (ushort)(s ^ 0xffff);
	  }
	}
	
    #endregion Metody

	
    #region Private metody

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Initialize CRC tables
    /// </summary>
    // ===================================================================    
    // ===================================================================    
	private static void CrcTabsInit()
	{
		// Every Calc method calls this first. The flag is set only after all five tables are
		// filled.
		if (bInitialized == true) return;

		UInt16 n, k;
		UInt32 c;
		UInt16 crc;	
		UInt32[] t = new UInt32[8];
		UInt64 crc64;
	
		// Init CRC-32 (Ethernet) table

		for (n = 0; n < 256 ;n++)
		{
			// Each entry gets eight right shifts with the reflected polynomial; k runs from 1 to
			// 8.
			c = n;
			for (k = 1; k < 9; k++)
			if ((c & 1) == 1) c = (c >> 1) ^ 0xEDB88320;
			else c >>= 1;
			crc32tab[n] = c;
		}

		// Init CRC-16 ibm table

		for (n = 0; n < 256 ;n++)
		{
			crc = n;
			for (k = 1; k < 9; k++)
			if ((crc & 1) == 1) crc = (UInt16)((crc >> 1) ^ 0xA001);
			else crc >>= 1;
			crc16tab[n] = crc;
		}

		// Init CRC-16 CCITT table

		for (n = 0; n < 256 ;n++)
		{
			crc = n;
			for (k = 1; k < 9; k++)
			if ((crc & 1) == 1) crc = (UInt16)((crc >> 1) ^ 0x8408);
			else crc >>= 1;
			crc16tabnew[n] = crc;
		}

		// Init CRC-64 ISO table

		for (n = 0; n <= 255 ;n++)
		{
			// Here k runs from 0 to 7, which is the same eight rounds.
			crc64 = n;
			for (k = 0; k < 8; k++)
			if ((crc64 & 1) == 1) crc64 = (crc64 >> 1) ^ 0xD800000000000000;
			else crc64 >>= 1;
			crc64tab[n] = crc64;
		}	
		
		// Init POSIX cksum table

		t[0] = 0x04c11db7;
		// t[n] is the polynomial after n further left shifts with reduction, one entry for each
		// bit of a table index.
		for (n = 1; n < 8; n++)
		t[n] = (t[n-1] & 0x80000000) == 0x80000000 ? (t[n-1] << 1) ^ t[0] : t[n-1] << 1;

		for (n = 0; n <= 255 ; n++) 
		{
			c = 0;
			for (k = 0; k < 8; k++)
			if ((1 << k & n) != 0) c ^= t[k];
			posixtab[n] = c & 0xffffffff;
		}

		bInitialized = true;
	}
	
    #endregion Private metody

  }
}
