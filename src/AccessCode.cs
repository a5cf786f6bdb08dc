/*
 * Validates a text access-code name and maps it to the byte sent to the card and to a MotherKey.
 * Names are upper-cased, so the comparisons are case-insensitive. Any name outside the fifteen
 * accepted ones throws in the constructor. A default-constructed struct has a null code, so
 * ToString returns null and Code returns 0x0D.
 */
using System;

namespace RentaRa.WICReader
{
	internal struct AccessCode
	{
		private string code;

		public AccessCode(string code)
		{
			this.code = code.ToUpper();
			if (this.code != "CARDSC0" && this.code != "CARDSC1" &&
				this.code != "WICSC0" && this.code != "WICSC1" &&
				this.code != "WICSC2" && this.code != "WICSC3" &&
                this.code != "WICSC4" && this.code != "WICSC5" &&
                this.code != "WICSC6" && this.code != "WICSC7" &&
				this.code != "AUTH" && this.code != "LOCKED" &&
                this.code != "OPEN" && this.code != "NONE" &&
				this.code != "SIGN")
			{
				throw new WICReaderException("Unknown code");
			}
		}

		/// <summary>
		/// Several names share a byte: CARDSC0, WICSC0 and SIGN give 0x00, CARDSC1 and WICSC1 give
		/// 0x01, and AUTH and WICSC2 give 0x02. NONE matches no test and falls through to 0x0D.
		/// </summary>
		public byte Code
		{
			get
			{
				if (code == "CARDSC0")
					return 0x00;
				if (code == "CARDSC1")
					return 0x01;
				if (code == "WICSC0")
					return 0x00;
				if (code == "WICSC1")
					return 0x01;
				if (code == "WICSC2")
					return 0x02;
				if (code == "WICSC3")
					return 0x03;
                if (code == "WICSC4")
                    return 0x04;
                if (code == "WICSC5")
                    return 0x05;
                if (code == "WICSC6")
                    return 0x06;
                if (code == "WICSC7")
                    return 0x07;
				if (code == "AUTH")
					return 0x02;
				if (code == "LOCKED")
					return 0x0B;
                if (code == "OPEN")
                    return 0x0C;
                if (code == "SIGN")
                    return 0x00;
                return 0x0D;
					
			}
		}

		/// <summary>
		/// The CARDSC mapping is shifted by one: CARDSC0 gives MKCARDSC1 and CARDSC1 gives
		/// MKCARDSC2. AUTH, LOCKED, OPEN, NONE and SIGN all fall through to MKAUTH.
		/// </summary>
		public MotherKey MK
		{
			get
			{
				if (code == "CARDSC0")
					return MotherKey.MKCARDSC1;
				if (code == "CARDSC1")
					return MotherKey.MKCARDSC2;
				if (code == "WICSC0")
					return MotherKey.MKWICSC0;
				if (code == "WICSC1")
					return MotherKey.MKWICSC1;
				if (code == "WICSC2")
					return MotherKey.MKWICSC2;
				if (code == "WICSC3")
					return MotherKey.MKWICSC3;
                if (code == "WICSC4")
                    return MotherKey.MKWICSC4;
                if (code == "WICSC5")
                    return MotherKey.MKWICSC5;
                if (code == "WICSC6")
                    return MotherKey.MKWICSC6;
                if (code == "WICSC7")
                    return MotherKey.MKWICSC7;
                return MotherKey.MKAUTH;
			}

		}

		/// <summary>
		/// Returns the upper-cased form, so "wicsc1" comes back as "WICSC1".
		/// </summary>
		public override string ToString()
		{
			return code;
		}
	}
}
