; Inno Setup script of a live-set installer. The Installer window writes InstallScript.iss into the
; build folder: its #define lines first, then this text. The build folder holds Effect\ (each angle's
; <name>.LiveSet, its <name>.png and its <name>\ images) and the optional files that the defines name.
;   Always defined: ZennoNiaAppName, ZennoNiaMyAppVerName, ZennoNiaAppId_raw ("{guid}"),
;   ZennoNiaAppPublisher, ZennoNiaAppURL, ZennoNiaOutputDir, ZennoNiaOutputName, ZennoNiaTCDir
;   (the live sets folder, "Effects\LiveSets").
;   Optional: ZennoNiaLicense, ZennoNiaReadme, ZennoNiaIcon (file names in the build folder) and
;   UseCustomBackground (InstallerBackground.bmp).

; "{{" is a literal "{" in [Setup], so the id keeps its braces.
#define ZennoNiaAppId "{" + ZennoNiaAppId_raw

[Setup]
AppId={#ZennoNiaAppId}
AppName={#ZennoNiaAppName}
AppVerName={#ZennoNiaMyAppVerName}
AppPublisher={#ZennoNiaAppPublisher}
AppPublisherURL={#ZennoNiaAppURL}
DefaultDirName={commonappdata}\Lorvolin\{#ZennoNiaTCDir}
DisableDirPage=yes
DisableProgramGroupPage=yes
PrivilegesRequired=admin
OutputDir={#ZennoNiaOutputDir}
OutputBaseFilename={#ZennoNiaOutputName}
Compression=lzma
SolidCompression=yes
#ifdef ZennoNiaLicense
LicenseFile={#ZennoNiaLicense}
#endif
#ifdef ZennoNiaReadme
InfoBeforeFile={#ZennoNiaReadme}
#endif
#ifdef ZennoNiaIcon
SetupIconFile={#ZennoNiaIcon}
#endif
#ifdef UseCustomBackground
WizardImageFile=InstallerBackground.bmp
#endif

[Files]
; The live sets go into a folder named after the company, beside the product's own live sets.
Source: "Effect\*"; DestDir: "{app}\{#ZennoNiaAppPublisher}"; Flags: ignoreversion recursesubdirs createallsubdirs
