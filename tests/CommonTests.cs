/*
 * Checks two shared helpers: the null-or-empty argument guard used on a plain list, and comparing
 * URIs by server.
 */
using System;
using System.Collections.Generic;
using IXVEVO.PdsmqOldManaged.Common;
using Xunit;

namespace IXVEVO.Pdsmq.Tests
{
    public class CommonTests
    {
        [Fact]
        public void NullOrEmptyGuard_TakesAnOrdinaryCollection()
        {
            var numbers = new List<int> {1};

            Assert.Same(numbers, ThrowIf.ParamNullOrEmpty(numbers, "numbers"));
            Assert.Throws<ArgumentException>(() => ThrowIf.ParamNullOrEmpty(new List<int>(), "numbers"));
        }

        [Fact]
        public void SameServer_IsSchemeHostAndPort_WhateverThePath()
        {
            // Host case, path and query are ignored. Dropping the explicit 8443 port changes the
            // server.
            Assert.True(new Uri("https://Example.com:8443/a?x=1").RefersToSameServerAs(new Uri("https://example.com:8443/b")));
            Assert.False(new Uri("https://example.com:8443/a").RefersToSameServerAs(new Uri("https://example.com/a")));
        }
    }
}
