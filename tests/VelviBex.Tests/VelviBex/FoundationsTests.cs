/*
 * Runs the shared mediator, relay commands and localisation lookups without WPF. The Colleague
 * double records each notification as "message:args" in arrival order, so a test can compare what
 * each colleague got against an exact list. Mediator is reached only through static calls, so the
 * message names carry the class name to keep them apart from any other names registered with it.
 * The localisation test reads FoundationsRes, whose neutral and German resources are embedded
 * under that class's full name.
 */
namespace VelviBex.Tests.Foundations
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using global::LEL.Localization;
    using global::VelviBex.Command;
    using global::VelviBex.Mediator;
    using global::VelviBex.Utils;
    using Xunit;

    /// <summary>
    /// The shared foundations of VelviBex that run without WPF: mediator, commands, localisation.
    /// </summary>
    public class FoundationsTests
    {
        /// <summary>
        /// Test double for IColleague that keeps every notification it gets, in order, for the
        /// assertions to compare.
        /// </summary>
        private class Colleague : IColleague
        {
            public readonly List<string> Received = new List<string>();

            public void MessageNotification(string message, object args)
            {
                // Concatenation turns args into its string form, so args 1 with message
                // "FoundationsTests.First" is stored as "FoundationsTests.First:1"; a null args
                // would leave just "message:".
                Received.Add(message + ":" + args);
            }
        }

        [Fact]
        public void MediatorDeliversAMessageOnlyToTheColleaguesRegisteredForIt()
        {
            var both = new Colleague();
            var second = new Colleague();
            // One colleague registers for both names through the argument list and the other
            // through an array, so both forms of Register are exercised.
            Mediator.Register(both, "FoundationsTests.First", "FoundationsTests.Second");
            Mediator.Register(second, new[] { "FoundationsTests.Second" });

            Mediator.NotifyColleagues("FoundationsTests.First", 1);
            Mediator.NotifyColleagues("FoundationsTests.Second", 2);
            // A name with no registered colleague must go out without reaching either colleague
            // and without throwing.
            Mediator.NotifyColleagues("FoundationsTests.Nobody", 3);

            Assert.Equal(new[] { "FoundationsTests.First:1", "FoundationsTests.Second:2" }, both.Received);
            Assert.Equal(new[] { "FoundationsTests.Second:2" }, second.Received);
        }

        [Fact]
        public void RelayCommandsAskTheirPredicateAndPassTheParameter()
        {
            // The predicate closes over enabled, so each CanExecute call sees its current value:
            // false first, true once it is set.
            bool enabled = false;
            int runs = 0;
            var command = new RelayCommand(() => runs++, () => enabled);
            Assert.False(command.CanExecute(null));
            enabled = true;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            // A command built without a predicate counts as executable.
            Assert.True(new RelayCommand(() => { }).CanExecute(null));

            string got = null;
            var typed = new RelayCommand<string>(p => got = p, p => p == "ok");
            Assert.False(typed.CanExecute("no"));
            Assert.True(typed.CanExecute("ok"));
            typed.Execute("ok");
            // runs is 1 because only the first command was executed; the CanExecute calls never
            // run the action.
            Assert.Equal(1, runs);
            Assert.Equal("ok", got);
            // A bool-typed command asked with null must answer rather than throw; the test expects
            // true, the same answer the predicate gives for false.
            Assert.True(new RelayCommand<bool>(p => { }, p => !p).CanExecute(null));
        }

        [Fact]
        public void LocalizeDictionaryReadsTheNamedResClassInTheAskedCulture()
        {
            LocalizeDictionary dictionary = LocalizeDictionary.Instance;
            // The assembly name comes from the dictionary's own GetAssemblyName, so the lookups
            // pass the form it produces for this test assembly.
            string assembly = dictionary.GetAssemblyName(typeof(FoundationsTests).Assembly);

            // en-US has no resource of its own here, so Greeting comes from the neutral resource
            // ("Hello"); de-DE finds the German one ("Hallo").
            Assert.Equal("Hello", dictionary.GetLocizedObject<string>(assembly, "FoundationsRes", "Greeting", true, new CultureInfo("en-US")));
            Assert.Equal("Hallo", dictionary.GetLocizedObject<string>(assembly, "FoundationsRes", "Greeting", true, new CultureInfo("de-DE")));
            // The fourth argument decides what a missing entry does: false yields null, true
            // throws ArgumentException, and a resource class with no resources behind it throws as
            // well.
            Assert.Null(dictionary.GetLocizedObject<string>(assembly, "FoundationsRes", "Unknown", false, new CultureInfo("de-DE")));
            Assert.Throws<ArgumentException>(() => dictionary.GetLocizedObject<string>(assembly, "FoundationsRes", "Unknown", true, CultureInfo.InvariantCulture));
            Assert.Throws<ArgumentException>(() => dictionary.GetLocizedObject<string>(assembly, "NoSuchRes", "Greeting", true, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EnumLocalizationReadsEnumResStringsAndFallsBackToTheKey()
        {
            // A key with an entry returns its text; a key without one comes back unchanged.
            Assert.Equal("Server not configured", EnumLocalization.GetLocalizedString("ServerNotConfigured"));
            Assert.Equal("NoSuchKey", EnumLocalization.GetLocalizedString("NoSuchKey"));
        }
    }
}
