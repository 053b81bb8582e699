/*
 * Holds the Dutch text of every user-facing message and shows it in message boxes titled with the
 * add-in name. Each method shows one message; the question methods turn the button the user clicks
 * into a bool. The sync and version methods choose which text to show based on their inputs.
 */
using System.Windows.Forms;

namespace TelnoTia
{
	static class KingMeldingen
	{
        #region Consts

        // Titel van meldingen
		private const string Melding_Titel = "TelnoTia";
		
		// Vraag of gebruiker door wil gaan bij niet actieve King.
        private const string Melding_King_Inactief = "King is op dit moment niet actief of u bent niet ingelogd. De geselecteerde e-mails zullen bij de volgende synchronisatie naar King gestuurd worden.";

        // Vraag of gebruiker door wil gaan bij niet actieve King bij opties voor map tijdens bv verplaatsen of de eerst actie de map is met sync. Bijv Nieuwe berichtvorm, Toon samenvatting
        private const string Melding_King_Inactief_Geen_Sync = "King is op dit moment niet actief of u bent niet ingelogd. Wilt u de geselecteerde e-mails klaarzetten voor synchronisatie en deze map voortaan bij elke synchronisatie laten controleren?";
		
		// Voor de zekerheid laten bevestigen dat nogmaals verzenden gewenst is.
		private const string Melding_Items_Nogmaals = "In de selectie bevinden zich e-mails die al geregistreerd zijn in King. Wilt u deze nogmaals naar King sturen?";

        // Bij Sync, laten bevestigen dat gebruiker wil doorgaan
        private const string Melding_Sync_Doorgaan = "Afhankelijk van het aantal te controleren mappen en e-mails kan het synchroniseren even duren. Doorgaan ?";

        // Na Sync, de lading tonen
        private const string Melding_Sync_Summary = "De volgende gegevens zijn naar King gestuurd om te synchroniseren: \r\n\r\n{0}";
        /// <summary>
        /// {0} is the per-administration summary and {1} is the list of folders that failed. The
        /// folder list already carries its own leading line breaks, so none come before {1}.
        /// </summary>
        private const string Melding_Sync_Summary_Folders = "De volgende gegevens zijn naar King gestuurd om te synchroniseren: \r\n\r\n{0}\r\n\r\nDe volgende folders konden niet gecontroleerd worden:{1}";

        // Melding dat na sync King niet actief is bij ophalen resultaten, dit mag eigenlijk niet voorkomen.
        private const string Melding_Sync_King_Inactief = "King is niet actief of u bent niet ingelogd. Start King voordat u gaat synchroniseren.";

        // Melding dat na sync geen data gestuurd is.
        private const string Melding_Sync_Geen_Syncdata = "Er zijn geen te synchroniseren gegevens.";
        private const string Melding_Sync_Geen_Syncdata_Folders = "Er zijn geen te synchroniseren gegevens.\r\n\r\nDe volgende folders konden niet gecontroleerd worden:{0}";
        
        // Versie controle
		private const string Melding_Versie_Fout = "Voor het gebruik van de Outlook-koppeling binnen King heeft u de juiste versie ({0}) van de TelnoTia add-in nodig.";

        /// <summary>
        /// The single argument {0} is used three times in the text.
        /// </summary>
        private const string Melding_InstalledFor_Fout = "Om de Outlook-koppeling i.c.m. {0} te gebruiken, hebt u de {0}-versie van de TelnoTia add-in nodig. Installeer de TelnoTia add-in via Windows-startmenu,  Alle programma’s, {0}5.45, Installatie TelnoTia";

		private const string Melding_Versie_King_Ontbreekt = "Voor het gebruik van de Outlook-koppeling dient u King te installeren.";

		private const string Melding_Versie_Addin_Ontbreekt = "De TelnoTia add-in is niet juist geïnstalleeerd. Installeer deze opnieuw.";

        // Parameter fouten
        private const string Melding_Fout_Addin = "Fout bij aansturing add-in [{0}]:\r\n\r\n{1}";
        private const string Melding_Folder_Settings_Leeg = "Om e-mail naar King te kunnen sturen dient u in de map-eigenschappen eerst de administratie en archiefsoort in te vullen.";

        private const string Melding_Fout_Markeren_Verzonden = "De zojuist verzonden e-mail kon niet automatisch in King opgenomen worden. De volgende e-mail in Verzonden items dient u dus handmatig in King op te nemen: Datum: {0}\r\nGeadresseerde: {1}\r\nOnderwerp: {2}\r\n";
        #endregion

        #region Methods
        
        /// <summary>
        /// Used by ExceptionHelper after it writes the log, so the user sees the location and
        /// message of every logged exception.
        /// </summary>
        public static void meldFout(string locatie, string foutmelding)
        { MessageBox.Show(string.Format(Melding_Fout_Addin, locatie, foutmelding), Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Error); }
        
        public static void meldFolderSettingsLeeg()
        { MessageBox.Show(Melding_Folder_Settings_Leeg, Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        
        public static bool meldKingNietActiefDoorgaan()
        { return (MessageBox.Show(Melding_King_Inactief, Melding_Titel, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK); }
        
        public static bool meldKingNietActiefVraagSyncFolderDoorgaan()
        { return (MessageBox.Show(Melding_King_Inactief_Geen_Sync, Melding_Titel, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK); }
        
        /// <summary>
        /// Returns true when the user clicks No. True therefore means the e-mails already in King
        /// should not be sent again, and false means they should be resent.
        /// </summary>
        public static bool meldItemsAlInKingNogmaalsSturen()
        { return (MessageBox.Show(Melding_Items_Nogmaals, Melding_Titel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No); }
        
        public static bool meldSyncDoorgaan()
        { return (MessageBox.Show(Melding_Sync_Doorgaan, Melding_Titel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes); }
        
        /// <summary>
        /// The longer text with the folder list is used only when the caller asks for it and the
        /// list is non-empty. Otherwise, the failed folders are left out even if some exist.
        /// </summary>
        public static void meldSyncSummary(string summary, bool meldProbleemFolders, string probleemFolders)
        {
        if ((meldProbleemFolders==true)&&(probleemFolders!=""))
            MessageBox.Show(string.Format(Melding_Sync_Summary_Folders, summary, probleemFolders), Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Information);
        else
            MessageBox.Show(string.Format(Melding_Sync_Summary, summary), Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        
        public static void meldSyncKingNietActief()
        { MessageBox.Show(Melding_Sync_King_Inactief, Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Warning); }

        public static void meldSyncGeenSyncData(bool meldProbleemFolders, string probleemFolders)
        {
        if ((meldProbleemFolders == true) && (probleemFolders != ""))
            MessageBox.Show(string.Format(Melding_Sync_Geen_Syncdata_Folders, probleemFolders), Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Information);
        else
           MessageBox.Show(Melding_Sync_Geen_Syncdata, Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        
        /// <summary>
        /// The checks run in a fixed order, and only the first failure is shown: first a missing
        /// King version, then a missing add-in version, then a mismatch. For example, if both
        /// versions are empty, the user sees only the "King missing" message.
        /// </summary>
        public static bool meldVersieOk(string addinVersie, string kingVersie)
        {
			bool ok = (kingVersie != "");
			
			if (!ok)
			{ MessageBox.Show(Melding_Versie_King_Ontbreekt, Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Warning); return ok; }
			
			ok = (addinVersie != "");
			if (!ok)
			{ MessageBox.Show(Melding_Versie_Addin_Ontbreekt, Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Warning); return ok; }
			
			// The comparison is an exact string match, so versions that differ only in formatting
			// or case still count as a mismatch.
			ok = (addinVersie == kingVersie);
			if (!ok)
			{ MessageBox.Show(string.Format(Melding_Versie_Fout, kingVersie), Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Warning); return ok; }

			return ok;
        }
        
        /// <summary>
        /// Used when a sent e-mail could not be registered automatically; it shows the date,
        /// recipient and subject so the user can find the item by hand.
        /// </summary>
        public static void meldFoutMarkerenVerzenden(string datum, string geadresseerde, string onderwerp)
        { MessageBox.Show(string.Format(Melding_Fout_Markeren_Verzonden, datum, geadresseerde, onderwerp), Melding_Titel, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        
        #endregion
	}
}
