/*
 * Tests the first start of the program on a new data folder. The privacy consent leads to the
 * language screen, and choosing the first language leads to the main menu. A second start on the
 * same folder opens straight at the main menu, so the choices made the first time must have been
 * saved there.
 */
using System.IO;
using Xunit;

[Collection("Program")]
public class StartTests
{
	[Fact]
	public void NewDataFolderGoesFromConsentThroughLanguageToMainMenu()
	{
		string data = Path.Combine(Path.GetTempPath(), "chess_start_" + System.Guid.NewGuid().ToString("N"));
		// A new folder under a fresh GUID means no earlier choices are stored.
		HostProgram h = HostProgram.Start(data);
		string screen = h.Run("show");
		Assert.Contains("pp_screen/btn_accept", screen);
		h.Run("call ScreenPrivacyPolicy OnBtnAccept");
		h.Frames(6);
		screen = h.Run("show");
		Assert.Contains("Choose your language", screen);
		Assert.Contains("Русский", screen);
		screen = h.Run("call MenuInitialSettings OnButtonLang 0") + h.Run("show");
		Assert.Contains("MainMenu/btn_1P/<play_1p>: 1 Player", screen);
		h.Quit();

		// This second start reuses the same folder, so the consent and language are read back from
		// it.
		h = HostProgram.Start(data);
		screen = h.Run("show");
		Assert.Contains("MainMenu/btn_1P/<play_1p>: 1 Player", screen);
		Assert.DoesNotContain("Choose your language", screen);
		h.Quit();
	}
}
