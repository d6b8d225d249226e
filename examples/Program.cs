/*
 * Runs three console demonstrations in order, each building objects from one library and printing
 * what they compute. The third reuses the oil-pressure channel that the second fills, so the
 * sections must run in sequence.
 */
using System;
using System.Linq;
using System.Windows;
using ALMETO.Core;
using ALMETO.Infrastructure.Models;
using Almeto.Wpf.Graph;
using Almeto.Wpf.Graph.DynamicDataDisplay.Adapters;
using ValidationHelpers;

namespace ALMETO.Example
{
    /// <summary>
    /// One section per library, each printing what it computed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("001 ALMETO.Infrastructure: an injection time at 6000 rpm");
            var tempo = new OperableTempoInjecao(10m) { RotationForDutyCicle = 6000 };
            foreach (TempoInjecaoViewModeOptions mode in Enum.GetValues(typeof(TempoInjecaoViewModeOptions)))
            {
                tempo.ViewMode = mode;
                Console.WriteLine("  {0,-9} Value = {1} (0 to {2})", mode, tempo.Value, tempo.Maximo);
            }
            tempo.ViewMode = TempoInjecaoViewModeOptions.DutyCycle;
            tempo.Value = 30m;
            Console.WriteLine("  set to a 30 % duty cycle: Tempo = {0} ms", tempo.Tempo);
            tempo.ViewMode = TempoInjecaoViewModeOptions.Time;
            tempo.Value = 80m;
            // Cast and First throw if an error is not a ValidationError or if Value has no error,
            // so this line relies on 80 being rejected in Time mode.
            var error = tempo.GetErrors("Value").Cast<ValidationError>().First();
            Console.WriteLine("  set to 80 ms: {0}: {1}", error.Level, error.Message);

            Console.WriteLine("002 Almeto.Wpf.Graph: oil pressure from raw readings (tenths of a volt)");
            var canal = new CanalSensorExterno { Nome = "Pressão do óleo" };
            canal.AddSensorTargetOptions(SensorTarget.PressaoOleo, new PressaoOutrosSensorExternoConfig());
            canal.Target = SensorTarget.PressaoOleo;
            // The statistics are attached to the channel before any reading and are printed only
            // after all four readings are in.
            var minimo = new MinEstatisticaViewModel<double> { Canal = canal };
            var maximo = new MaxEstatisticaViewModel<double> { Canal = canal };
            ushort[] leituras = { 10, 25, 40, 15 };
            for (int i = 0; i < leituras.Length; i++)
            {
                // Readings go in half a second apart, at 0, 0.5, 1.0 and 1.5 s, and are read back
                // at the same times.
                canal.Add(i * 0.5, leituras[i]);
                Console.WriteLine("  {0:0.0} s: raw {1} -> {2:0.00} {3}", i * 0.5, leituras[i], canal[i * 0.5], canal.Config.Unidade);
            }
            Console.WriteLine("  min = {0:0.00}, max = {1:0.00}", minimo.Value, maximo.Value);

            Console.WriteLine("003 Almeto.Wpf.Graph.DynamicDataDisplay: the chart points, pressure in psi");
            // Each channel value is multiplied by 14.5038, the psi in one bar, before it becomes a
            // point's Y. For example, 2.5 becomes about 36.26.
            var source = new MappingIGenericCanalToIPointDataSourceAdapter<double>(canal, bar => bar * 14.5038);
            var pontos = source.GetEnumerator(null);
            var ponto = new Point();
            while (pontos.MoveNext())
            {
                // GetCurrent fills the Point passed by reference, so one struct is reused for
                // every point.
                pontos.GetCurrent(ref ponto);
                Console.WriteLine("  ({0:0.0}, {1:0.00})", ponto.X, ponto.Y);
            }
        }
    }
}
