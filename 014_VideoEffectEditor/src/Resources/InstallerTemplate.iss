; Inno Setup script of an effect installer. The Installer window writes InstallScript.iss into the
; build folder: its #define lines first, then this text. The build folder holds Effect\ (the
; compiled effect and its icon) and the optional files that the defines name.
;   Always defined: ZennoNiaAppName, ZennoNiaMyAppVerName, ZennoNiaAppId_raw ("{guid}"),
;   ZennoNiaAppPublisher, ZennoNiaAppURL, ZennoNiaOutputDir, ZennoNiaOutputName, ZennoNiaTCDir
;   (the effects folder, "Effects\Animation Stores" or "Effects\Frame Buffer Animations").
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
; The effects go into a folder named after the company, beside the product's own effects.
Source: "Effect\*"; DestDir: "{app}\{#ZennoNiaAppPublisher}"; Flags: ignoreversion
