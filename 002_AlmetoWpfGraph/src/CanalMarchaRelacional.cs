/*
 * Derives a gear-number channel from two other channels: an engine speed channel of UInt16 samples
 * and a road speed channel of doubles. For one instant, or for each engine speed sample when
 * enumerated, road speed and a wheel diameter give a wheel rotation rate. Engine speed divided by
 * that rate gives a ratio, and the gear whose ratio in the Relacoes table is nearest wins. The
 * channel raises a Reset collection change whenever the table, either source channel or the
 * diameter changes, so anything bound to it recomputes every point.
 */
namespace Almeto.Wpf.Graph
{
    using Extensions;

    using Mvvm;
    using Wpf.Player;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;


    /// <summary>
    /// Holds no samples of its own; every value is computed on demand from the two source channels,
    /// so results follow their current contents.
    /// </summary>
    internal class CanalMarchaRelacional : GenericCanalBase<Int32>
    {
        private readonly PropertyNotifier _propertyNotifier;

        /// <summary>
        /// Forwards changes to the ratio table as collection changes of this channel.
        /// </summary>
        private readonly DelegateCollectionObserver _relacoesObserver;

        private IGenericCanal<UInt16> _canalRotacao;

        private IGenericCanal<Double> _canalVelocidade;

        /// <summary>
        /// Passed to the calculator as the wheel diameter; starts at 60 until set.
        /// </summary>
        private double _diametroRodaLivre = 60;

        public CanalMarchaRelacional()
        {
            this._propertyNotifier = new PropertyNotifier(this.RaisePropC);
            this.Relacoes = new ObservableCollection<RelacaoMarcha>();

            // Each kind of change raises Reset rather than a finer event, because adding, moving,
            // removing or replacing one row can change the gear chosen at any instant.
            this._relacoesObserver = new DelegateCollectionObserver(this.Relacoes)
            {
                OnAddAction = (n, i) =>
                {
                    this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                },
                OnMoveAction = (n, i, j) =>
                {
                    this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                },
                OnRemoveAction = (n, i) =>
                {
                    this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                },
                OnReplaceAction = (n, i, j) =>
                {
                    this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                },
                OnResetAction = () =>
                {
                    this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            };
        }

        public ObservableCollection<RelacaoMarcha> Relacoes { get; private set; }

        public IGenericCanal<ushort> CanalRotacao
        {
            get
            {
                return this._canalRotacao;
            }

            set
            {
                // A new engine speed source invalidates every computed gear, which
                // OnCanalRotacaoChanged reports as a Reset.
                this._propertyNotifier.SetAndRaiseIfNecessary(ref this._canalRotacao, value, this.OnCanalRotacaoChanged);
            }
        }

        protected virtual void OnCanalRotacaoChanged(IGenericCanal<ushort> oldValue, IGenericCanal<ushort> newValue)
        {
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IGenericCanal<double> CanalVelocidade
        {
            get
            {
                return this._canalVelocidade;
            }

            set
            {
                // Same pattern as CanalRotacao: a new road speed source invalidates every gear.
                this._propertyNotifier.SetAndRaiseIfNecessary(ref this._canalVelocidade, value, this.OnCanalVelocidadeChanged);
            }
        }

        protected virtual void OnCanalVelocidadeChanged(IGenericCanal<double> oldValue, IGenericCanal<double> newValue)
        {
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public double DiametroRodaLivre
        {
            get
            {
                return this._diametroRodaLivre;
            }

            set
            {
                // The diameter scales the wheel rotation rate, so a new value can shift every gear
                // and is reported as a Reset.
                this._propertyNotifier.SetAndRaiseIfNecessary(ref this._diametroRodaLivre, value, this.OnDiametroRodaLivreChanged);
            }
        }

        protected virtual void OnDiametroRodaLivreChanged(double oldValue, double newValue)
        {
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override int GetValor(double instante)
        {
            // Without both sources no gear can be computed, so 0 is returned, the same value an
            // empty ratio table gives.
            if (this._canalRotacao == null || this._canalVelocidade == null)
            {
                return 0;
            }

            var valRot = this._canalRotacao[instante];
            var valVel = this._canalVelocidade[instante];
            return CanalMarchaRelacionalCalculator.CalculateMarcha(this.Relacoes, valRot, valVel, this.DiametroRodaLivre);
        }

        /// <summary>
        /// The gear at that instant.
        /// </summary>
        public override object GetRawValue(double instante)
        {
            return this.GetValor(instante);
        }

        /// <summary>
        /// The enumerator follows the samples of the engine speed channel and looks up road speed
        /// at each sample's instant. The wheel diameter is copied now, while the ratio table is the
        /// live collection. With either source channel missing there are no samples.
        /// </summary>
        protected override IEnumerator<IGenericSensorData<int>> CreateGenericEnumerator()
        {
            if (this._canalRotacao == null || this._canalVelocidade == null)
            {
                return Enumerable.Empty<IGenericSensorData<int>>().GetEnumerator();
            }

            return new CanalMarchaRelacionalEnumerator(((IEnumerable<IGenericSensorData<ushort>>)this._canalRotacao).GetEnumerator(), this._canalVelocidade, this._diametroRodaLivre, this.Relacoes);
        }

        private void RaisePropC(string property)
        {
            this.RaisePropertyChanged(property);
        }
    }

    /// <summary>
    /// One row of the ratio table: a gear number and the engine-to-wheel ratio expected in that
    /// gear. The default value has gear 0 and ratio 0.
    /// </summary>
    public struct RelacaoMarcha
    {
        public RelacaoMarcha(int marcha, double relacao)
            : this()
        {
            this.Marcha = marcha;
            this.Relacao = relacao;
        }

        public int Marcha { get; private set; }

        public double Relacao { get; private set; }
   }

    /// <summary>
    /// Yields one gear sample per engine speed sample, at that sample's instant; MoveNext, Reset
    /// and Dispose pass straight to the wrapped enumerator.
    /// </summary>
    public class CanalMarchaRelacionalEnumerator : IEnumerator<IGenericSensorData<int>>
    {
        private readonly IEnumerator<IGenericSensorData<ushort>> _canalRotacaoEnumerator;

        private readonly IGenericCanal<double> _canalVelocidade;

        private readonly IEnumerable<RelacaoMarcha> _relacoes;

        private readonly double _diametroRoda;

        public CanalMarchaRelacionalEnumerator(IEnumerator<IGenericSensorData<ushort>> canalRotacaoEnumerator, IGenericCanal<double> canalVelocidade, double diametroRoda, IEnumerable<RelacaoMarcha> relacoes)
        {
            this._canalRotacaoEnumerator = canalRotacaoEnumerator;
            this._canalVelocidade = canalVelocidade;
            this._diametroRoda = diametroRoda;
            this._relacoes = relacoes;
        }

        public IGenericSensorData<int> Current
        {
            get
            {
                // Computed afresh on every read, so reading Current twice repeats the lookup and
                // calculation, and edits to the ratio table show up at once.
                var item = this._canalRotacaoEnumerator.Current;
                // Road speed is read through the indexer at the engine sample's instant, so the
                // two channels need not share sample times.
                var velocidade = this._canalVelocidade[item.Instante];
                var marcha = CanalMarchaRelacionalCalculator.CalculateMarcha(this._relacoes, item.Valor, velocidade, this._diametroRoda);

                return new GenericSensorData<int>(item.Instante, marcha);
            }
        }

        public void Dispose()
        {
            this._canalRotacaoEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return this._canalRotacaoEnumerator.MoveNext();
        }

        public void Reset()
        {
            this._canalRotacaoEnumerator.Reset();
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }
    }

    public static class CanalMarchaRelacionalCalculator
    {
        /// <summary>
        /// Turns one engine speed and one road speed into the gear whose table ratio is nearest to
        /// engine speed divided by wheel rotation rate.
        /// </summary>
        public static int CalculateMarcha(IEnumerable<RelacaoMarcha> relacoes, ushort rotacao, double velocidade, double diametroRoda)
        {
            // Worked example: speed 60 and diameter 60 give 6,000,000 / (60 × π × 60) ≈ 530.5.
            var rotRoda = (velocidade * 100000) / (60 * Math.PI * diametroRoda);

            // Continuing, engine speed 3000 gives 3000 / 530.5 ≈ 5.65, and the row with ratio
            // nearest 5.65 is chosen. At speed 0 rotRoda is 0, so the quotient is infinite, or NaN
            // if engine speed is also 0. Every distance then compares equal and the first row is
            // returned.
            var rotMotor = rotacao / rotRoda;

            // OrderBy is stable, so when two ratios are equally close the earlier row is chosen.
            // An empty table gives the default row, gear 0.
            var matching = relacoes.OrderBy(n => Math.Abs(n.Relacao - rotMotor)).FirstOrDefault();

            return matching.Marcha;
        }
    }
}
