/*
 * Exercises channels of sensor readings: the bounds they record, lookups by instant, refusal of
 * instants that do not increase, channels that convert raw readings on read, sensor configs and
 * conversion tables, statistics view models that follow their channel, a datalogger built through
 * a test subclass, gear calculation and seconds-to-TimeSpan conversion. Values flattens a channel
 * to its values so one array can be compared. EditedCanal removes and replaces readings through
 * the protected Data list and raises the matching collection notification itself, so statistics
 * can be tested against removals and replacements as well as additions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Almeto.Wpf.Graph;
using Xunit;

namespace ALMETO.Tests
{
    /// <summary>
    /// 002: channels, sensor conversions, statistics, datalogger, gear and time operations.
    /// </summary>
    public class GraphTests
    {
        /// <summary>
        /// ToList reads the whole channel at once, so the comparison sees the values as they stand
        /// at the call.
        /// </summary>
        private static List<T> Values<T>(IEnumerable<IGenericSensorData<T>> canal)
        {
            return canal.Select(n => n.Valor).ToList();
        }

        // A channel whose readings a caller removes or replaces.
        private class EditedCanal<T> : GenericCanal<T>
        {
            /// <summary>
            /// The reading is fetched before removal so the Remove notification can carry both the
            /// removed item and its former index.
            /// </summary>
            public void RemoveAt(int index)
            {
                var removed = Data[index];
                Data.RemoveAt(index);
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
            }

            /// <summary>
            /// The instant is kept and only the value is swapped, wrapped in a new reading; the
            /// notification gets the new item, the old item and the index, in that order.
            /// </summary>
            public void Replace(int index, T valor)
            {
                var old = Data[index];
                Data[index] = new GenericSensorData<T>(old.Instante, valor);
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, Data[index], old, index));
            }
        }

        [Fact]
        public void RecordedChannelKeepsSpanExtremesAndValueAtAnInstant()
        {
            // The values are not in instant order, so the minimum value -1 lies between the first
            // and last instants and the bounds of instants and values differ.
            var canal = new GenericCanal<double>();
            canal.Add(2, 5);
            canal.Add(3, -1);
            canal.Add(7, 9);

            Assert.Equal(2, canal.MinInst);
            Assert.Equal(7, canal.MaxInst);
            Assert.Equal(-1, canal.Min);
            Assert.Equal(9, canal.Max);
            // Between instants 3 and 7 the test expects the value read at 3, not an interpolated
            // one.
            Assert.Equal(-1, canal[4.9]);

            // A fixed step counts samples from the first one instead of searching: (4 - 2) / 1 = index 2.
            canal.FixedStep = 1;
            // Index 2 holds the reading at instant 7, so the answer 9 differs from the -1 that the
            // lookup at 4.9 gave without a step.
            Assert.Equal(9, canal[4]);

            var interpolado = new InterpolableGenericCanal<double>();
            interpolado.Add(1, 10);
            interpolado.Add(2, 20);
            // Linear between (1, 10) and (2, 20): 10 + 0.4 × 10 = 14 and 10 + 0.6 × 10 = 16; the 9
            // is the decimal precision of the comparison.
            Assert.Equal(14, (double)interpolado.GetRawValue(1.4), 9);
            Assert.Equal(16, (double)interpolado.GetRawValue(1.6), 9);
        }

        [Fact]
        public void ChannelRefusesAnInstantThatDoesNotIncrease()
        {
            // A repeated instant and an earlier one are both refused, and the failed adds leave
            // the single first reading, whose true is also the minimum.
            var digital = new CanalDigital();
            digital.Add(1, true);

            Assert.Throws<ArgumentException>(() => digital.Add(1, false));
            Assert.Throws<ArgumentException>(() => digital.Add(0.5, false));
            Assert.Single(digital);
            Assert.True(digital.Min);

            // The converting bit channel keeps the same rule, refusing the instant 1 a second
            // time.
            var convertido = new BitCanal(0);
            convertido.Add(1, 1);
            Assert.Throws<ArgumentException>(() => convertido.Add(1, 0));

            // Channels built from readings take their span, bounds and last instant from them.
            var gravado = new GenericCanal<double>(new List<double> { 2, 3 }, new List<double> { 5, 8 });
            // 2.5 comes before the last given instant 3 and is refused; the added value 6 lies
            // inside 5..8, so the bounds stay as the given readings set them.
            Assert.Throws<ArgumentException>(() => gravado.Add(2.5, 1));
            gravado.Add(4, 6);
            Assert.Equal(2, gravado.MinInst);
            Assert.Equal(5, gravado.Min);
            Assert.Equal(8, gravado.Max);

            // The raw readings 5 and 8 double to 10 and 16; the added raw 6 gives 12, inside them,
            // so Min and Max stay 10 and 16 and are reported in converted units.
            var dobro = new DelegateConvertGenericCanal<ushort, double>(r => r * 2.0, new List<double> { 2, 3 }, new List<ushort> { 5, 8 });
            Assert.Equal(2, dobro.MinInst);
            Assert.Equal(3, dobro.MaxInst);
            Assert.Throws<ArgumentException>(() => dobro.Add(2.5, 1));
            dobro.Add(4, 6);
            Assert.Equal(10.0, dobro.Min);
            Assert.Equal(16.0, dobro.Max);
        }

        [Fact]
        public void ConvertedChannelsConvertRawReadingsOnRead()
        {
            // The raw readings 3 and 1 are stored and doubled only when read, so values, Min and
            // Max all come out in converted units.
            var dobro = new DelegateConvertGenericCanal<ushort, double>(r => r * 2.0);
            dobro.Add(5, 3);
            dobro.Add(6, 1);
            Assert.Equal(new[] { 6.0, 2.0 }, Values<double>(dobro));
            Assert.Equal(2.0, dobro.Min);
            Assert.Equal(6.0, dobro.Max);
            // At 5.9, between instants 5 and 6, the reading at 6 is expected, converted to 1 × 2 =
            // 2; here and in the plain channel the expected reading is the one at the nearer
            // instant.
            Assert.Equal(2.0, dobro[5.9]);
            Assert.Equal(6, dobro.MaxInst);

            // (raw - 100) / 10, the raw reading interpolated on both sides of the midpoint.
            var sumDiv = new SumDivCanal(100, 10);
            sumDiv.Add(1, 1100);
            sumDiv.Add(2, 1300);
            // At 1.2 the raw value is 1100 + 0.2 × 200 = 1140, so (1140 − 100) / 10 = 104; at 1.8
            // it is 1260, giving 116.
            Assert.Equal(104, sumDiv[1.2], 9);
            Assert.Equal(116, sumDiv[1.8], 9);

            // Bit 2 of raw 4 (binary 100) is set and of raw 3 (binary 011) is clear, so the values
            // read true, then false.
            var bit2 = new BitCanal(2);
            bit2.Add(0, 4);
            bit2.Add(1, 3);
            Assert.Equal(new[] { true, false }, Values<bool>(bit2));
        }

        [Fact]
        public void SensorChannelConvertsThroughTheConfigOfItsTargetAndRedrawsOnChange()
        {
            var canal = new CanalSensorExterno();
            canal.Add(0, 50);
            var tensao = new TensaoSensorExternoConfig();
            var pressao = new PressaoOutrosSensorExternoConfig();
            var rotacao = new RotacaoSensorExternoConfig(2);
            // Each target gets its own list of configs; the test shows the first one listed
            // becomes the config when the target is first set.
            canal.AddSensorTargetOptions(SensorTarget.Pressao, tensao, pressao);
            canal.AddSensorTargetOptions(SensorTarget.Rpm, rotacao);
            var resets = 0;
            // Only Reset notifications are counted, the kind raised when every converted value
            // changes at once.
            canal.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Reset) resets++; };

            canal.Target = SensorTarget.Pressao;
            Assert.Same(tensao, canal.Config);
            Assert.Equal(new ISensorExternoConfig[] { tensao, pressao }, canal.ConfigOptions);
            // Raw 50 through the voltage config is 5.0 V, just as raw 25 gives 2.5 V further
            // below.
            Assert.Equal(5.0, canal[0], 9);

            canal.Config = pressao;
            Assert.Equal(6.0, canal[0], 9); // 5 V on the default 0..5 V -> -1..6 line
            pressao.ValorMaximo = 13;
            Assert.Equal(13.0, canal[0], 9);
            // Three resets: setting the target, switching the config, and changing the maximum of
            // the active config.
            Assert.Equal(3, resets);

            canal.Target = SensorTarget.Rpm;
            Assert.Same(rotacao, canal.Config);
            // The rotation config built with 2 divides the raw 50 by 2.
            Assert.Equal(25.0, canal[0], 9);
            pressao.ValorMaximo = 20; // no longer the channel's config: no redraw
            Assert.Equal(4, resets);

            // Returning to pressure restores the config chosen last for that target rather than
            // its first option, and it shows the maximum that was changed while it was detached.
            canal.Target = SensorTarget.Pressao;
            Assert.Same(pressao, canal.Config);
            Assert.Equal(20.0, canal[0], 9);
        }

        [Fact]
        public void SensorChannelSetToATargetItWasNeverGivenThrows()
        {
            var canal = new CanalSensorExterno();
            canal.AddSensorTargetOptions(SensorTarget.Rpm, new RotacaoSensorExternoConfig());

            // Options were added only for Rpm, so selecting Pressao finds no entry.
            Assert.Throws<KeyNotFoundException>(() => canal.Target = SensorTarget.Pressao);
        }

        [Fact]
        public void PlainSensorConfigsConvertRawReadings()
        {
            // Voltage is raw / 10 and rotation divides by the constructor's 4; with arguments 10
            // and 60 the period config turns raw 2 into π × 60 / 20 and a raw 0 into exactly 0.
            Assert.Equal(2.5, new TensaoSensorExternoConfig().ConvertValue(25), 9);
            Assert.Equal(750, new RotacaoSensorExternoConfig(4).ConvertValue(3000), 9);
            Assert.Equal(Math.PI * 60 / 20, new PeriodoVelocidadeSensorExternoConfig(10, 60).ConvertValue(2), 9);
            Assert.Equal(0, new PeriodoVelocidadeSensorExternoConfig(10, 60).ConvertValue(0));

            // 10 bits: 1023 is 5 V, on the line 0.5 V -> 0, 4.5 V -> 10.
            var outros = new OutrosAnalogicoSensorExternoConfig("bar", 10, 0.5, 4.5, 0, 10);
            // The slope is 10 / 4 = 2.5 per volt, and 5 V is 4.5 V above 0.5 V, so 4.5 × 2.5 =
            // 11.25: the line extends past its top end.
            Assert.Equal(11.25, outros.ConvertValue(1023), 9);
            var invalidacoes = 0;
            outros.InvalidateNeeded += (s, e) => invalidacoes++;
            // One change to the line raises exactly one InvalidateNeeded; the new line runs 1 V →
            // 0 to 4.5 V → 10, so 5 V gives 4 × 10 / 3.5 ≈ 11.4286.
            outros.TensaoMinima = 1;
            Assert.Equal(1, invalidacoes);
            Assert.Equal(11.428571428571, outros.ConvertValue(1023), 9);
        }

        [Fact]
        public void ExtendedSensorConfigsConvertAndCompareSignedReadings()
        {
            var tensao = new TensaoExtendedSensorExternoConfig();
            // Signed raw readings convert as well, and -25 compares below 3 in the same way their
            // volts do.
            Assert.Equal(-2.5, (double)tensao.ConvertValue(-25), 9);
            Assert.True(tensao.Compare(-25, 3) < 0);

            // A descending line: 0 V -> 10, 5 V -> 0. Readings order by converted value.
            var pressao = new PressaoOutrosExtendedSensorExternoConfig { ValorMinimo = 10, ValorMaximo = 0 };
            // Raw 10 is 1 V; the line falls 2 per volt from 10, so it reads 8.
            Assert.Equal(8.0, (double)pressao.ConvertValue(10), 9);
            // Raw 20 is 2 V, which is 6; Compare is positive because 8 exceeds 6, the reverse of
            // the raw order.
            Assert.True(pressao.Compare(10, 20) > 0);
            Assert.Equal(0, pressao.Compare(-7, -7));
        }

        [Fact]
        public void TableSensorConfigConvertsThroughItsTableAndRedrawsWhenRowsChange()
        {
            var config = new TableAnalogicoAlmetoExtendedSensorExternoConfig();
            // In this config raw 250 reads as 2.5 V, and the identity table returns it unchanged.
            Assert.Equal(2.5, (double)config.ConvertValue(250), 9); // identity table 0..5 V

            var invalidacoes = 0;
            config.InvalidateNeeded += (s, e) => invalidacoes++;
            config.ConvertionTable.Clear();
            config.ConvertionTable.Add(new ChannelConvertionTableItem { Tensao = 0, Valor = 0 });
            config.ConvertionTable.Add(new ChannelConvertionTableItem { Tensao = 1, Valor = 10 });
            config.ConvertionTable.Add(new ChannelConvertionTableItem { Tensao = 2, Valor = 30 });
            // The Clear and each of the three Adds raise one invalidation apiece.
            Assert.Equal(4, invalidacoes);
            // Raw 150 is 1.5 V, halfway between rows (1, 10) and (2, 30): 10 + 0.5 × 20 = 20.
            Assert.Equal(20.0, (double)config.ConvertValue(150), 9);

            // Editing a field of a row, not only adding or removing rows, raises an invalidation;
            // 1.5 V now gives 20 + 0.5 × 10 = 25.
            config.ConvertionTable[1].Valor = 20;
            Assert.Equal(5, invalidacoes);
            Assert.Equal(25.0, (double)config.ConvertValue(150), 9);
        }

        [Fact]
        public void ConversionTableExtrapolatesPastItsEndsAndPicksTheSegmentBelowTheInput()
        {
            var tabela = new ChannelConvertionTable();
            foreach (var linha in new[] { new[] { 0.0, 0 }, new[] { 1.0, 10 }, new[] { 2.0, 30 }, new[] { 3.0, 60 } })
                tabela.Add(new ChannelConvertionTableItem { Tensao = linha[0], Valor = linha[1] });

            // Below the table the first segment's slope of 10 continues: 0 − 10 = -10; above it
            // the last slope of 30 gives 60 + 30 = 90.
            Assert.Equal(-10, tabela.Convert(-1), 9);
            Assert.Equal(90, tabela.Convert(4), 9);
            // 1.8 uses the segment that starts at 1: 10 + 0.8 × 20 = 26.
            Assert.Equal(26, tabela.Convert(1.8), 9);
        }

        [Fact]
        public void StatisticsFollowTheirChannel()
        {
            var canal = new GenericCanal<double>();
            canal.Add(0, 4);
            canal.Add(1, 7);
            // The statistics are assigned while the channel holds only 4 and 7, so the three later
            // readings can reach them only through change notifications.
            var min = new MinEstatisticaViewModel<double> { Canal = canal };
            var max = new MaxEstatisticaViewModel<double> { Canal = canal };
            var minAny = new MinEstatisticaViewModel { Canal = canal };
            var maxAny = new MaxEstatisticaViewModel { Canal = canal };
            var minData = new MinSensorDataEstatisticaViewModel { Canal = canal };
            var maxData = new MaxSensorDataEstatisticaViewModel { Canal = canal };
            var maxComparable = new MaxComparableEstatisticaViewModel<double> { Canal = canal };
            var faixa = new RangeCountEstatisticaViewModel<double>(5, 10) { Canal = canal };

            canal.Add(2, 2);
            canal.Add(3, 9);
            canal.Add(4, 8);

            // Over 4, 7, 2, 9 and 8 the extremes are 2 and 9; these statistics report them as
            // decimals.
            Assert.Equal(2m, min.Value);
            Assert.Equal(9m, max.Value);
            Assert.Equal(2m, minAny.Value);
            Assert.Equal(9m, maxAny.Value);
            // The sensor-data statistics give the whole reading, checked through its instant: 2
            // holds the minimum and 3 the maximum.
            Assert.Equal(2.0, ((ISensorData)minData.Value).Instante);
            Assert.Equal(3.0, ((ISensorData)maxData.Value).Instante);
            Assert.Equal(9.0, maxComparable.Value);
            Assert.Equal(new ValueRange(5, 10), faixa.Value); // 7, 9, 8 against 4, 2 below 5

            // The count follows edits to Ranges: with only the bound 5 left, 7, 9 and 8 make the
            // range from 5 to infinity the largest.
            faixa.Ranges.Remove(10);
            Assert.Equal(new ValueRange(5, double.PositiveInfinity), faixa.Value);
        }

        [Fact]
        public void StatisticsOnAnEmptyChannelFollowItsFirstReadings()
        {
            var canal = new EditedCanal<double>();
            var minAny = new MinEstatisticaViewModel { Canal = canal };
            var maxData = new MaxSensorDataEstatisticaViewModel { Canal = canal };
            var min = new MinEstatisticaViewModel<double> { Canal = canal };
            var max = new MaxEstatisticaViewModel<double> { Canal = canal };
            var maxComparable = new MaxComparableEstatisticaViewModel<double> { Canal = canal };
            // An empty channel gives null rather than a number.
            Assert.Null(minAny.Value);
            Assert.Null(maxData.Value);

            // Emptied, then filled again.
            canal.Add(0, 7);
            // Removing the only reading has to drop the 7; had it stayed, the maximum after the
            // negative readings would still be 7.
            canal.RemoveAt(0);
            // Read through the base type, whose Value is null again once the channel is empty.
            Assert.Null(((EstatisticaViewModel)maxComparable).Value);
            canal.Add(0.5, -3);
            canal.Add(1, -5);

            Assert.Equal(-5m, minAny.Value);
            // The larger reading, -3, is the one at instant 0.5.
            Assert.Equal(0.5, ((ISensorData)maxData.Value).Instante);
            Assert.Equal(-5m, min.Value);
            Assert.Equal(-3m, max.Value);
            Assert.Equal(-3.0, maxComparable.Value);
        }

        [Fact]
        public void StatisticsSkipReadingsThatAreNoNumber()
        {
            var canal = new EditedCanal<string>();
            var minAny = new MinEstatisticaViewModel { Canal = canal };
            var maxAny = new MaxEstatisticaViewModel { Canal = canal };

            // Null readings are skipped, and replacing "4" with "6" drops the 4, so the minimum
            // and the maximum are both 6.
            canal.Add(0, null);
            canal.Add(1, "4");
            canal.Replace(0, null);
            canal.Replace(1, "6");

            Assert.Equal(6m, minAny.Value);
            Assert.Equal(6m, maxAny.Value);
        }

        [Fact]
        public void RangeCountTieGoesToTheLowerRange()
        {
            var canal = new GenericCanal<double>();
            canal.Add(0, 1);
            canal.Add(1, 7);
            canal.Add(2, 12);
            canal.Add(3, 13);
            // With bounds 5 and 10 there are three ranges; 12 and 13 outnumber the single readings
            // 1 and 7, so the top range wins.
            var faixa = new RangeCountEstatisticaViewModel(5, 10) { Canal = canal };
            Assert.Equal(new ValueRange(10, double.PositiveInfinity), faixa.Value);

            canal.Add(4, 3); // 2 below 5, 1 in 5..10, 2 above 10
            // The lowest and highest ranges tie at two each, and the lowest range is reported.
            Assert.Equal(new ValueRange(double.NegativeInfinity, 5), faixa.Value);
        }

        /// <summary>
        /// DataloggerBase makes channels through this override, which gives each a fixed step equal
        /// to the recording period, or none when the setting has no frequency attribute.
        /// </summary>
        private class Logger : DataloggerBase
        {
            public Logger() : base("teste") { }

            protected override ICanal CreateCanal(string name, SensorTarget target, GravacaoLogger gravacao, ChannelSource? source, int[] indexInSource)
            {
                // The attribute is null for a setting without a frequency, such as Off below, and
                // that leaves FixedStep unset.
                var freq = GravacaoLoggerUtils.GetFreqGravacaoLoggerAttribute(gravacao);
                return new GenericCanal<double> { Nome = name, Target = target, Source = source, IndexInSource = indexInSource, FixedStep = freq == null ? (double?)null : freq.Periodo };
            }
        }

        [Fact]
        public void DataloggerCreatesChannelsWidensItsSpanAndFindsThemByTarget()
        {
            var logger = new Logger();
            var rpm = (GenericCanal<double>)logger.AddAndCreate("rpm", SensorTarget.Rpm, GravacaoLogger.Freq10H, ChannelSource.Internal, new[] { 0 });
            var tps = (GenericCanal<double>)logger.AddAndCreate("tps", SensorTarget.Tps1, GravacaoLogger.Off, ChannelSource.Internal, new[] { 1 });

            // The logger enumerates its channels in the order they were added.
            Assert.Equal(new ICanal[] { rpm, tps }, logger);
            // Indexing by target yields a sequence, which is empty for a target without a channel.
            Assert.Same(tps, Assert.Single(logger[SensorTarget.Tps1]));
            Assert.Empty(logger[SensorTarget.Bateria]);
            // Freq10H gives a period of 0.1, while Off gives no fixed step.
            Assert.Equal(0.1, rpm.FixedStep.Value, 9);
            Assert.Null(tps.FixedStep);
            Assert.Equal(50, GravacaoLoggerUtils.GetFreqGravacaoLoggerAttribute(GravacaoLogger.Freq50H).Freq);

            // A recording starts at instant 0.
            rpm.Add(0, 1000);
            rpm.Add(0.1, 1500);
            tps.Add(0.05, 10);
            tps.Add(3, 20);
            // The readings went into the channels directly, yet the logger's span still reaches 3
            // from tps.
            Assert.Equal(0, logger.MinInst);
            Assert.Equal(3, logger.MaxInst);
        }

        [Fact]
        public void GearIsTheTableRatioNearestEngineToWheelSpeed()
        {
            var relacoes = new[] { new RelacaoMarcha(1, 12), new RelacaoMarcha(2, 8), new RelacaoMarcha(3, 5.6) };
            // 60 km/h on a 60 cm wheel is about 530.5 wheel rpm: 3000 / 530.5 = 5.65.
            Assert.Equal(3, CanalMarchaRelacionalCalculator.CalculateMarcha(relacoes, 3000, 60, 60));
            // An empty ratio table gives gear 0.
            Assert.Equal(0, CanalMarchaRelacionalCalculator.CalculateMarcha(new RelacaoMarcha[0], 3000, 60, 60));

            var rotacao = new GenericCanal<ushort>();
            rotacao.Add(0, 3000);
            rotacao.Add(1, 4000);
            var velocidade = new GenericCanal<double>();
            velocidade.Add(0, 60);
            velocidade.Add(1, 50); // 4000 / 442.1 = 9.05
            // The enumerator walks the rpm readings and takes speed from the other channel; 9.05
            // lies nearest ratio 8, so the second gear read is 2.
            var marchas = new CanalMarchaRelacionalEnumerator(rotacao.GetEnumerator(), velocidade, 60, relacoes);

            var lidas = new List<int>();
            while (marchas.MoveNext())
                lidas.Add(marchas.Current.Valor);
            Assert.Equal(new[] { 3, 2 }, lidas);
        }

        [Fact]
        public void RangeCenterIsItsMidpoint()
        {
            // The midpoint of 10 and 20 is 15, returned as a decimal.
            Assert.Equal(15m, new Range(10, 20).Center());
        }

        [Fact]
        public void SecondsAndTimeSpansConvertBothWays()
        {
            var operacoes = new SecondsAndTimeSpanOperations();
            // pt-BR uses a comma as its decimal separator, so "1,5" parses as 1.5 s.
            Assert.Equal(TimeSpan.FromMilliseconds(1500), operacoes.SecondsToTimeSpan("1,5", new CultureInfo("pt-BR")));
            Assert.Equal(90.25, operacoes.TimeSpanToSeconds(TimeSpan.FromMilliseconds(90250), CultureInfo.InvariantCulture, typeof(double)));
            // An int target turns 90.6 s into 91, not 90.
            Assert.Equal(91, operacoes.TimeSpanToSeconds(TimeSpan.FromMilliseconds(90600), CultureInfo.InvariantCulture, typeof(int)));
        }
    }
}
