/*
 * Byte-sized list of measured quantities, numbered in declaration order from Rpm at zero.
 * Inserting or reordering a member shifts the numeric value of every member after it.
 * AlwaysRecordDatalogger flags several members, some with an explicit recording frequency, and
 * MultiChannelSingleTarget marks PorcentagemInjecaoA1 and Status.
 */
namespace Almeto.Wpf.Graph
{
    public enum MedidorTarget : byte
    {
        /// <summary>
        /// Rpm is pinned to zero, and each later member takes the next value in turn.
        /// </summary>
        [AlwaysRecordDatalogger(Freq = GravacaoLogger.Freq50H)]
        Rpm = 0,

        [AlwaysRecordDatalogger]
        Bateria,

        [AlwaysRecordDatalogger]
        MapInterno,

        Ext1,
        Ext2,
        Ext3,
        Ext4,
        Ext5,
        Ext6,
        Ext7,

        Tps1,
        Tps2,
        TpsAlvo,
        Pedal1,
        Pedal2,

        TempAr,
        TempMotor,

        SondaNB,
        [AlwaysRecordDatalogger(Freq = GravacaoLogger.Freq20H)]
        SondaWB,
                
        /// <summary>
        /// The attribute applies only to PorcentagemInjecaoA1, not to the members that follow it.
        /// </summary>
        [MultiChannelSingleTarget]
        PorcentagemInjecaoA1,
        PorcentagemInjecaoA2,
        PorcentagemInjecaoA3,
        PorcentagemInjecaoA4,
        PorcentagemInjecaoB1,
        PorcentagemInjecaoB2,
        
        TempoInjecaoA1,
        TempoInjecaoA2,
        TempoInjecaoA3,
        TempoInjecaoA4,
        TempoInjecaoB1,
        TempoInjecaoB2,

        [MultiChannelSingleTarget]
        Status,

        Destrac,
        VelocLivre,
        ConsumoBorboleta,

        [AlwaysRecordDatalogger]
        GrauFase,
        NitroPwm,
        VelocTracao,
        SondaCor,

        Ponto1,
        Ponto2,
        Ponto3,
        Ponto4,
        Ponto5,
        Ponto6,

        [AlwaysRecordDatalogger(Freq = GravacaoLogger.Freq20H)]
        SondaAlvo,
        PosicaoMotorPasso,
        Inclinacao,
        Pezinho,

        EntradaCorteIgnicao,        
    };
}
