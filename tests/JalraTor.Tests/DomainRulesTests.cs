/*
 * Checks, with no server, the rules the screens lean on. Each enum name shown in a combo box must
 * parse back to the same value. The string hash must give a fixed hex digest and agree with
 * Hasher.HashString. The e-mail check must accept a bare address and refuse other forms.
 */
using JalraTor.Core.Helpers;
using Mes.Domain.Entities.Enums;
using Mes.Domain.Services;

namespace JalraTor.Tests
{
    /// <summary>
    /// The rules the screens rest on: the combo boxes' enum names, the password hash, e-mail checks.
    /// </summary>
    public class DomainRulesTests
    {
        [Fact]
        public void EnumParsers_TurnBackEveryNameTheCombosShow()
        {
            // Each name is parsed and turned back into text, so any enum member the parser does
            // not map to itself fails this loop.
            foreach (var name in Enum.GetNames<TipoSangre>())
                Assert.Equal(name, TipoSangreExtensions.ParseTipoSangre(name).ToString());
            foreach (var name in Enum.GetNames<Sexo>())
                Assert.Equal(name, name.ParseSexo().ToString());
            foreach (var name in Enum.GetNames<TipoTutores>())
                Assert.Equal(name, name.ParseTipoTutor().ToString());
            foreach (var name in Enum.GetNames<TipoProfesor>())
                Assert.Equal(name, name.ParseTipoProfesor().ToString());
        }

        [Fact]
        public void HashString_IsTheSha256HexThatTheApiStores()
        {
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", "abc".HashString());
            // The extension and Hasher.HashString must give the same digest, since other tests
            // hash passwords with either one.
            Assert.Equal(Hasher.HashString("abc"), "abc".HashString());
            Assert.NotEqual("abd".HashString(), "abc".HashString());
        }

        [Fact]
        public void IsValidEmail_AcceptsAnAddress_AndRefusesMalformedOnes()
        {
            Assert.True(CommonUtilities.IsValidEmail("director@escuela.mx"));
            Assert.False(CommonUtilities.IsValidEmail("director.escuela.mx"));
            Assert.False(CommonUtilities.IsValidEmail("Director <director@escuela.mx>"));
        }
    }
}
