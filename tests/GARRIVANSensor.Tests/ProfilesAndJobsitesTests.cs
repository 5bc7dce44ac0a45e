/*
 * Drives the started app through its screens as a user who registers and logs in with remember-me,
 * so each later Start goes straight back to the app's pages. Each test changes saved profiles or
 * jobsites, checks the screen right away, then restarts and checks again, so both the shown state
 * and the stored state are covered. Do returns the screen as text, where list entries appear as
 * lines starting with "row: ".
 */
using System.Text.RegularExpressions;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The saved profile and jobsite jobs (J32–J40), driven on the started app's screens by a user
    /// who is remembered, each change looked for again at the next start.
    /// </summary>
    [Collection("Process")]
    public class ProfilesAndJobsitesTests : StartedApp
    {
        /// <summary>
        /// The icon text tapped on a row between the two Delete taps in the delete tests.
        /// </summary>
        const string DeleteIcon = "\uE872";

        void LoggedIn()
        {
            Start();
            Register("ann@example.com", "Secret#123");
            // Remember-me is what lets the tests call Start again and carry on without another
            // login.
            LogIn("ann@example.com", "Secret#123", rememberMe: true);
        }

        /// <summary>
        /// Returns the screen after Done, which is the list on success and the still-open New
        /// profile page when the name is refused.
        /// </summary>
        string NewProfile(string name) => Do("tap New", $"type \"Profile name\" {name}", "tap Done");

        string NewJobsite(string name, string password) => Do("tap \"Create new\"", $"type \"Jobsite name\" {name}", $"type Password {password}", "tap Submit");

        /// <summary>
        /// The trailing space keeps a name from also counting rows whose name only begins with it,
        /// such as Office against Offices.
        /// </summary>
        static int Rows(string screen, string name) => Regex.Matches(screen, $"row: {name} ").Count;

        [Fact]
        public void TheProfilesPageListsTheSavedProfilesOfTheChosenType()
        {
            LoggedIn();
            Do("tap \"Device profiles\"");
            NewProfile("Office");
            Do("tap Type", "pick ProfileTypePicker FDP");
            // Opening New and cancelling returns to the FDP list, so the chosen type survives the
            // cancelled dialog.
            Shows(Do("tap New", "tap Cancel"), "FDP Profiles");
            var fdp = NewProfile("Hall");
            Shows(fdp, "FDP Profiles", "row: Hall");
            // The FSP profile Office is not listed once the type is FDP.
            Assert.DoesNotContain("Office", fdp);

            // After a restart the page opens on FSP again, and each type still lists only its own
            // profile.
            Start();
            var fsp = Do("tap \"Device profiles\"");
            Shows(fsp, "FSP Profiles", "row: Office");
            Assert.DoesNotContain("Hall", fsp);
            Shows(Do("tap Type", "pick ProfileTypePicker FDP"), "row: Hall");
        }

        [Fact]
        public void ANewProfileIsStoredUnderANameNotYetTaken()
        {
            LoggedIn();
            Do("tap \"Device profiles\"");
            Shows(NewProfile("Office"), "row: Office");
            // A second Office is refused and the page stays on New profile with the message.
            Shows(NewProfile("Office"), "New profile", "A profile with this name already exists.");
            Do("tap Cancel");

            Start();
            // Exactly one Office after the restart shows the refused duplicate was never stored.
            Assert.Equal(1, Rows(Do("tap \"Device profiles\""), "Office"));
        }

        [Fact]
        public void AChangedSettingIsKeptWhenTheProfileIsSaved()
        {
            LoggedIn();
            Do("tap \"Device profiles\"");
            NewProfile("Office");
            // A property page left with Cancel keeps the profile being edited; the low-mode page
            // of a saved profile offers no Test level.
            Assert.DoesNotContain("Test level", Do("tap Office", "tap \"Low mode\""));
            // Leaving with Cancel returns to the profile, which is still the one being edited.
            Do("tap Cancel");
            // A fraction of a minute is kept: sliding to 0.5 shows 0.5 min.
            Shows(Do("tap \"Time delay\"", "slide PropertySlider 0.5", "tap Save"), "Office", "0.5 min");
            // The hold-off level stays while hold-off is on, also with automatic switched off.
            Do("tap Hold-off", "toggle HoldOffEnabledSwitch", "toggle HoldOffAutoManualSwitch", "slide PropertySlider 40", "tap Save");
            // Turning automatic back on, saving, then reopening and saving again must not lose the
            // 40 fc set above, as the check after restart shows.
            Do("tap Hold-off", "toggle HoldOffAutoManualSwitch", "tap Save", "tap Hold-off", "tap Save");
            // The first Save stores the FSP profile before the list is switched to FDP.
            Do("tap Save", "tap Type", "pick ProfileTypePicker FDP");
            NewProfile("Hall");
            // Two Saves: the first closes the property page, the second stores the FDP profile.
            Do("tap Hall", "tap \"Time delay (0-10 V)\"", "slide PropertySlider 0.5", "tap Save", "tap Save");

            Start();
            var profiles = Do("tap \"Device profiles\"");
            // The FSP list shows a single row, Office, since Hall is an FDP profile.
            Assert.Single(Regex.Matches(profiles, "row: "));
            Shows(Do("tap Office"), "Time delay\n  label: 0.5 min", "Hold-off\n  label: 40 fc");
            Shows(Do("back", "tap Type", "pick ProfileTypePicker FDP", "tap Hall"), "Time delay (0-10 V)\n  label: 0.5 min");
        }

        [Fact]
        public void AProfileIsCopiedUnderANewName()
        {
            LoggedIn();
            Do("tap \"Device profiles\"");
            NewProfile("Office");
            // Copy is offered after the changed setting is saved.
            Do("tap Office", "tap \"Time delay\"", "slide PropertySlider 20", "tap Save", "tap Copy");
            // The copy cannot take the name of the profile it came from.
            Shows(Do("type \"Profile name\" Office", "tap Done"), "A profile with this name already exists.");
            // The copy carries the source's 20 min time delay under its new name.
            Shows(Do("type \"Profile name\" Lobby", "tap Done"), "Lobby", "20 min");
            Do("tap Save");

            Start();
            Shows(Do("tap \"Device profiles\""), "row: Office", "row: Lobby");
            Shows(Do("tap Lobby"), "20 min");
        }

        [Fact]
        public void DeletedProfilesAreGone()
        {
            LoggedIn();
            Do("tap \"Device profiles\"");
            NewProfile("Office");
            NewProfile("Lobby");
            // The first Delete starts deletion, the icon marks Office, and the second Delete
            // carries it out.
            var screen = Do("tap Delete", $"tap {DeleteIcon}", "tap Delete");
            Assert.DoesNotContain("Office", screen);

            Start();
            screen = Do("tap \"Device profiles\"");
            // Only the marked profile is gone; Lobby stays after the restart.
            Shows(screen, "row: Lobby");
            Assert.DoesNotContain("Office", screen);
        }

        [Fact]
        public void AJobsiteIsCreatedUnderAFreeNameWithAPasswordThatKeepsTheRule()
        {
            LoggedIn();
            Shows(Do("tap Jobsites"), "No jobsites yet.");
            // A password that breaks the rule keeps the New jobsite page open.
            Shows(NewJobsite("Plant", "short"), "New jobsite", "Invalid password");
            // Retyping just the password is enough; the name typed before is kept.
            Shows(Do("type Password Plant#123", "tap Submit"), "row: Plant");
            // A name already used by a jobsite is refused even with a valid password.
            Shows(NewJobsite("Plant", "Other#456"), "New jobsite", "Enter a name that no other jobsite uses.");
            Do("tap Cancel");

            Start();
            // One Plant row after the restart shows the refused duplicate was never stored.
            Assert.Equal(1, Rows(Do("tap Jobsites"), "Plant"));
        }

        [Fact]
        public void AJobsitesNameAndPasswordAreChanged()
        {
            LoggedIn();
            Do("tap Jobsites");
            NewJobsite("Plant", "Plant#123");
            Do("tap Plant", "type JobsiteNameEntry Mill", "type JobsitePasswordEntry bad");
            // An invalid password leaves Save disabled, so nothing is stored.
            Shows(Do("tap Save"), "Save (disabled)");
            // A valid password re-enables Save and the list shows the new name.
            Shows(Do("type JobsitePasswordEntry Mill#4567", "tap Save"), "row: Mill");

            Start();
            // After a restart the revealed password is the changed one.
            Shows(Do("tap Jobsites", "tap Mill", "tap ShowPasswordButton"), "Mill#4567");
        }

        [Fact]
        public void ADeletedJobsiteIsGone()
        {
            LoggedIn();
            Do("tap Jobsites");
            NewJobsite("Plant", "Plant#123");
            // Removing the only jobsite brings back the empty-list message.
            Shows(Do("tap Remove", $"tap {DeleteIcon}", "tap Delete"), "No jobsites yet.");

            Start();
            Shows(Do("tap Jobsites"), "No jobsites yet.");
        }
    }
}
