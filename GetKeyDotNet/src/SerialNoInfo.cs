/*
 * Splits a hyphen-separated serial number into parts and reads the fourth part as a YYYYMM expiry
 * month to count the months remaining. Part1 to Part4 return an empty string when the serial has
 * too few parts.
 */
using System;
using Microsoft.VisualBasic;

namespace GetKeyDotNet
{
	public class SerialNoInfo
	{
		// 製品のシリアルNoを解析する
		public SerialNoInfo(string serialNo)
		{
			this.SerialNo = serialNo;
			// Split keeps empty entries, so "A--B" gives three parts with an empty second part.
			Parts = serialNo.Split('-');
		}

		public string  SerialNo;
		public string[] Parts;

		public string Part1
		{
			get
			{
				if (Parts.Length > 0)
				{
					return Parts[0];
				}
				return "";
			}
		}

		public string Part2
		{
			get
			{
				if (Parts.Length > 1)
				{
					return Parts[1];
				}
				return "";
			}
		}

		public string Part3
		{
			get
			{
				if (Parts.Length > 2)
				{
					return Parts[2];
				}
				return "";
			}
		}

		public string Part4
		{
			get
			{
				if (Parts.Length > 3)
				{
					return Parts[3];
				}
				return "";
			}
		}

		//
		//---------------------------------------------------------------------
		// 有効期限までの残月数を求める

		public int GetRemainingMonthsBeforeExpirationDate()
		{
			int iResult;

			// Part4の形式： YYYYMM
			try
			{
				// If there are fewer than four parts, Part4 is empty and has length 0, so the
				// method fails here.
				if (Part4.Length != 6)
				{
					throw new Exception("Part 4 string must be 'YYYYMM'");
				}

				uint uiYYYY = uint.Parse(this.Part4.Substring(0,4));
				uint uiMM   = uint.Parse(this.Part4.Substring(4,2));

				DateTime dtNow     = DateTime.Now;
				// An out-of-range month such as 13 throws here. That error is wrapped in the catch
				// below.
				DateTime dtLimitDt = new DateTime((int)uiYYYY, (int)uiMM, 1);

				// A monthly DateDiff counts the calendar month boundaries crossed and ignores the
				// day: it is 0 within the same month, 1 for the next month, and negative once the
				// month has passed.
				iResult = (int)(DateAndTime.DateDiff(DateInterval.Month,
				                                                dtNow,
				                                                dtLimitDt,
				                                                FirstDayOfWeek.Sunday,
				                                                FirstWeekOfYear.Jan1));
			}
			catch (Exception err)
			{
				throw new Exception("Failed to get remaining month before expiration date:", err);
			}

			return iResult;
		}

	}	// End of class
} // End of namespace
