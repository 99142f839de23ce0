using System;

using Prototype.Business.Controller;
using Prototype.Business.Model.Lib;

internal sealed class RegionHandlerFactory
{
	/// <summary>
	/// The region code is matched without case against a fixed set; each code maps to one validator
	/// class, and "gb" maps to this file's SubmissionValidator3.
	/// </summary>
	public static IXmlNodeHandler CreateRegionalHandler(SequenceRunner runner, SequenceBasicDbInfo sbi)
	{
		string refRegion = sbi.appRecord.Region;
		IXmlNodeHandler outcome = null;

		bool check = TextOption.TextEquals(refRegion, "eu");
		if ( check )
		{
			outcome = new SubmissionValidator(runner);
		}
		else
		{
			check = TextOption.TextEquals(refRegion, "ae");
			if ( check )
			{
				outcome = new SubmissionValidator5(runner);
			}
			else
			{
				check = TextOption.TextEquals(refRegion, "ch");
				if ( check )
				{
					outcome = new SubmissionValidator7(runner);
				}
				else
				{
					check = TextOption.TextEquals(refRegion, "mu");
					if ( check )
					{
						outcome = new SubmissionValidator6(runner);
					}
					else
					{
						check = TextOption.TextEquals(refRegion, "ca");
						if ( check )
						{
							outcome = new SubmissionValidator2(runner);
						}
						else
						{
							check = TextOption.TextEquals(refRegion, "us");
							if ( check )
							{
								outcome = new SubmissionValidator4(runner);
							}
							else
							{
								check = TextOption.TextEquals(refRegion, "gb");
								if ( check )
								{
									outcome = new SubmissionValidator3(runner);
								}
								else
								{
									// Any other code throws. A null Region throws at ToUpper
									// before the message is built.
									string chString = "Not Registered Region String '" + refRegion.ToUpper() + "'";
									throw new Exception(chString);
								}
							}
						}
					}
				}
			}
		}

		IXmlNodeHandler res = outcome;
		return res;
	}
}
