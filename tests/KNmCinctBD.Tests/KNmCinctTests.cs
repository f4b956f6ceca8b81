/*
 * Runs KNmCinct against a KNmCinctService hosted in-process on a free loopback port and checks the
 * answers, which the service builds by echoing each call. Each test gets a fresh host and sends
 * Console output into served, where the service writes one line for every call it receives.
 * Bridge() yields a client logged in as "ana". LoseSession closes the host to drop every session,
 * so tests can see which operations reconnect and replay the login, which fail with the inactivity
 * text and which report the failure another way.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCinctBD;
using Xunit;

namespace KNmCinctBD.Tests
{
    public class KNmCinctTests : IDisposable
    {
        /// <summary>
        /// Text the tests expect at the end of the COMException message when a call finds its
        /// session lost and does not reconnect.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int port;
        private ServiceHost host;
        private readonly StringWriter served = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public KNmCinctTests()
        {
            // Binding port 0 lets the OS pick a free port. The listener is stopped before Open so
            // the service can bind that same port, and LoseSession reopens on it too.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmCinctServer.KNmCinctService.Open(port);
            // KNmCinctService writes each call it receives to Console, so this capture is what the
            // Contains and DoesNotContain checks read. Dispose puts the real writer back.
            Console.SetOut(served);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            // Abort tears the host down without waiting for sessions, and does nothing harmful
            // when LoseSession(false) has already closed it.
            host.Abort();
        }

        /// <summary>
        /// The bridge's session is logged in as "ana", so every later service line for it reads
        /// "&lt;operation&gt; ana: ...". A status other than 0 fails the test here.
        /// </summary>
        private KNmCinct Bridge()
        {
            var bridge = new KNmCinct();
            bridge.Set_Appserver("localhost", port.ToString());
            object output;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana" }, out output, out error));
            return bridge;
        }

        /// <summary>
        /// Closing the host ends every open session, so each existing bridge holds a dead channel.
        /// A reopened host starts sessions with no user, and any call there without a new
        /// ProgramLogin gets the "no login in this session" fault.
        /// </summary>
        private void LoseSession(bool reopen)
        {
            host.Close();
            if (reopen)
            {
                host = KNmCinctServer.KNmCinctService.Open(port);
            }
        }

        [Fact]
        public void ProgramLoginReturnsStatusAndOutput()
        {
            var bridge = Bridge();
            object output;
            string error;
            // The output is the operation name followed by the input items: {"ana", 7} gives
            // {"ProgramLogin", "ana", 7}. An empty user gives status 1 and the service's error
            // text.
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", 7 }, out output, out error));
            Assert.Equal(new object[] { "ProgramLogin", "ana", 7 }, output);
            Assert.Equal(1, bridge.ProgramLogin(new object[] { "" }, out output, out error));
            Assert.Equal("ProgramLogin: no user given", error);
        }

        [Fact]
        public void CallBeforeLoginGivesFaultText()
        {
            var bridge = new KNmCinct();
            bridge.Set_Appserver("localhost", port.ToString());
            // Without a login the service raises a FaultException, and the test expects its text
            // unchanged as the COMException message.
            var e = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            Assert.Equal("BuscarFechaServidor: no login in this session", e.Message);
        }

        [Fact]
        public void GetRecordsSendsEmptyCommandAndParams()
        {
            var bridge = Bridge();
            object parameters = DBNull.Value;
            object owner = null;
            int recs;
            var result = bridge.AS_GetRecords("prov", 3, out recs, 0, null, ref parameters, ref owner);
            // The bridge is expected to send a null CommandText as "" and DBNull params as a
            // one-item array holding "". RecsOut echoes Count, here 3.
            Assert.Equal("AS_GetRecords ana: \"prov\", 3, 0, \"\", [\"\"], null", result);
            Assert.Equal(3, recs);
            parameters = new object[] { "x", 1 };
            result = bridge.AS_GetRecords("prov", 3, out recs, 0, "q", ref parameters, ref owner);
            Assert.Equal("AS_GetRecords ana: \"prov\", 3, 0, \"q\", [\"x\", 1], null", result);
            // After the call the ref parameters holds "" rather than the array that was sent.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ApplyUpdatesGivesDBNullForNull()
        {
            object owner = null;
            int errors;
            // The service returns null here, which the bridge is expected to hand back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, Bridge().AS_ApplyUpdates("prov", "delta", 0, out errors, ref owner));
            Assert.Equal(0, errors);
        }

        [Fact]
        public void ProviderCallsReturnServiceAnswer()
        {
            var bridge = Bridge();
            object owner = "o";
            Assert.Equal("AS_GetProviderNames ana: ", bridge.AS_GetProviderNames());
            Assert.Equal("AS_GetParams ana: \"prov\", \"o\"", bridge.AS_GetParams("prov", ref owner));
            Assert.Equal("AS_RowRequest ana: \"prov\", \"row\", 2, \"o\"", bridge.AS_RowRequest("prov", "row", 2, ref owner));
            Assert.Equal("AS_DataRequest ana: \"prov\", [\"\"]", bridge.AS_DataRequest("prov", DBNull.Value));
        }

        [Fact]
        public void GenericForwardsWithoutRetry()
        {
            var bridge = Bridge();
            object output;
            // DBNull input arrives as one item, "", so the count is 1 and the output is
            // {"Generic", ""}.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out output));
            Assert.Equal(new object[] { "Generic", "" }, output);
            LoseSession(true);
            var e = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "x" }, out output));
            Assert.EndsWith(Inactivity, e.Message);
        }

        [Fact]
        public void PlainCallsForwardAndReportInactivity()
        {
            // Each call is checked once on a live session, then again after a restart, where each
            // must throw with the inactivity text.
            var calls = new Action<KNmCinct>[]
            {
                b => Assert.InRange(b.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now),
                b => b.ActualizarSalidas("P01"),
                b => b.AsignaEmpresa(new object[] { "E01" }),
                b => Assert.Equal(2, b.GenerarRMT(new object[] { "a", "b" })),
                b =>
                {
                    object output;
                    b.BuscarPathProgramaArreglo(new object[] { "p" }, "s", "t", "u", out output);
                    Assert.Equal(new object[] { "BuscarPathProgramaArreglo", "p", "s", "t", "u" }, output);
                },
            };
            // There is one bridge per call, all logged in before the restart, so each call meets
            // its own dead session.
            var bridges = Array.ConvertAll(calls, c => Bridge());
            for (var i = 0; i < calls.Length; i++)
            {
                calls[i](bridges[i]);
            }
            // ActualizarSalidas and AsignaEmpresa return nothing, so the captured lines are the
            // only sign they arrived with the right user and arguments.
            Assert.Contains("ActualizarSalidas ana: \"P01\"", served.ToString());
            Assert.Contains("AsignaEmpresa ana: [\"E01\"]", served.ToString());
            LoseSession(true);
            for (var i = 0; i < calls.Length; i++)
            {
                var e = Assert.Throws<COMException>(() => calls[i](bridges[i]));
                Assert.EndsWith(Inactivity, e.Message);
            }
        }

        [Fact]
        public void LostSessionReconnectsAndReplaysLogin()
        {
            var bridge = Bridge();
            object parameters = new object[] { "x" };
            object owner = null;
            object output;
            string error;
            int recs;
            int errors;
            LoseSession(true);
            // AS_GetRecords is expected to reconnect, replay the login and resend. The line shows
            // "ana", which the new session gets only from a replayed login.
            Assert.Equal("AS_GetRecords ana: \"prov\", 1, 0, \"q\", [\"x\"], null",
                         bridge.AS_GetRecords("prov", 1, out recs, 0, "q", ref parameters, ref owner));
            Assert.Equal("", parameters);
            LoseSession(true);
            Assert.Equal(0, bridge.Progreso(new object[] { "p" }, out output, out error));
            Assert.Equal(new object[] { "Progreso", "p" }, output);
            Assert.Contains("Progreso ana: [\"p\"]", served.ToString());
            LoseSession(true);
            // EjecutarSQL and AS_ApplyUpdates are expected not to retry. The service prints a line
            // even for calls it rejects, so the DoesNotContain checks show that neither call
            // reached any host.
            var e = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "sql" }, out output, out error));
            Assert.EndsWith(Inactivity, e.Message);
            LoseSession(true);
            e = Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("prov", "delta", 0, out errors, ref owner));
            Assert.EndsWith(Inactivity, e.Message);
            Assert.DoesNotContain("EjecutarSQL", served.ToString());
            Assert.DoesNotContain("AS_ApplyUpdates", served.ToString());
            // With no restart since the failed AS_ApplyUpdates, EjecutarSQL now succeeds, so the
            // bridge is usable again after reporting inactivity.
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "sql" }, out output, out error));
            Assert.Equal(new object[] { "EjecutarSQL", "sql" }, output);
        }

        [Fact]
        public void FailedReplayEndsRetryWithLoginError()
        {
            var bridge = Bridge();
            object output;
            string error;
            // The service ignores an empty user, so the live session keeps "ana" and this login
            // only returns status 1. The test expects the bridge to replay this latest input,
            // {""}.
            bridge.ProgramLogin(new object[] { "" }, out output, out error);
            LoseSession(true);
            // The replay after the restart fails, and its login error, not the inactivity text,
            // becomes the COMException message.
            var e = Assert.Throws<COMException>(() => bridge.Progreso(new object[] { "p" }, out output, out error));
            Assert.Equal("ProgramLogin: no user given", e.Message);
        }

        [Fact]
        public void NoRetryWhereCodeHasNone()
        {
            var execute = Bridge();
            var procesar = Bridge();
            var login = Bridge();
            object parameters = "p";
            object owner = null;
            object output;
            string error;
            LoseSession(true);
            // Each bridge meets the lost session on its first call. AS_Execute throws, while
            // Procesar and ProgramLogin are expected to return 0 and report the failure in a
            // non-empty error.
            Assert.Throws<COMException>(() => execute.AS_Execute("prov", "cmd", ref parameters, ref owner));
            Assert.Equal(0, procesar.Procesar(new object[] { "p" }, out output, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out output, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeClosesChannel()
        {
            var bridge = Bridge();
            bridge.Dispose();
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            bridge = Bridge();
            // Dispose must also complete without throwing when its host is gone and not reopened.
            LoseSession(false);
            bridge.Dispose();
        }
    }
}
