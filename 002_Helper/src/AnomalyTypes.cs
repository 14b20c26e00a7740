/// <summary>
/// Lists seven anomaly kinds, numbered from 0 in declaration order.
/// </summary>
public enum AnomalyTypes {
    ELECTRO,
    FIRE,
    GRAVI,
    RADIATION,
    ACID,
    PSI,
    COMET
}
